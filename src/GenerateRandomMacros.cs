using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;   // needed for file class

namespace MSPANotify
{
    /// <summary>
    /// Builds a shuffled list of image and sound pairs from every file found under the given
    /// folders and their subfolders. An empty folder list gives an empty result.
    /// </summary>
    class GenerateRandomMacros
    {
        public static List<Macro> Generate(string[] MacroDirs)
        {
            List<Macro> returnMacros = new List<Macro>(); // list of macros to return

            // creates list of strings of file extensions based on resource type
            List<string> imgTypes = ".jpg,.jpeg,.png,.gif".Split(',').ToList();
            // Directory.GetFiles matches these patterns without regard to case on Windows, so the
            // upper-case entries also find lower-case files.
            List<string> sndTypes = ".AIFF,.ASF,.ASX,.DLS,.FLAC,.FSB,.IT,.M3U,.MIDI,.MOD,.MP2,.MP3,.Ogg,.PLS,.S3M,.VAG,.WAV,.WAX,.WMA,.XM".Split(',').ToList();

            // creates lists to hole full paths of each resource
            List<String> imgs = new List<String>();
            List<String> snds = new List<String>();

            foreach (String MacroDir in MacroDirs)
            {
                // fills lists with full paths, filtered by resource types
                foreach (String x in imgTypes)
                {
                    // One search per extension, so each file is returned once for each pattern it
                    // matches.
                    imgs.AddRange(GetFileList("*" + x, MacroDir));
                }
                foreach (String x in sndTypes)
                {
                    snds.AddRange(GetFileList("*" + x, MacroDir));
                }      
            }

            
            // Shuffled here, so whatever is left after name matching is chosen at random.
            imgs.Shuffle();
            snds.Shuffle();


            // The longer list is cut to the length of the shorter, as each image takes one sound.
            if (imgs.Count > snds.Count)    // if Imgs has more then Snds
            {
                imgs.RemoveRange(0, imgs.Count - snds.Count);
            }
            else if (imgs.Count < snds.Count)   // is Snds has more then Imgs
            {
                snds.RemoveRange(0, snds.Count - imgs.Count);
            }


            // first iteration of creating the list of macros
            // pairs up img and snd of matching file names


            if (imgs.Count > snds.Count)    // if Imgs has more then Snds
            {
                // Walks from the end so that RemoveAt on the current index does not shift the
                // entries still to be visited.
                for (int i = imgs.Count - 1; i >= 0; i-- )
                {
                    string img = imgs[i];
                    for (int x = snds.Count - 1; x >= 0; x--)
                    {
                        string snd = snds[x];
                        // The key is the folder plus the name without its extension, so
                        // "c:\m\song.png" and "c:\m\song.mp3" both give "c:\m\song" and are
                        // paired.
                        string imgKey = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(img), System.IO.Path.GetFileNameWithoutExtension(img));
                        string sndKey = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(snd), System.IO.Path.GetFileNameWithoutExtension(snd));
                        if (imgKey == sndKey)
                        {
                            returnMacros.Add(new Macro(img, snd));
                            // removes img and sound from list of potential macros
                            imgs.RemoveAt(i);
                            snds.RemoveAt(x);

                        }
                    }
                }
            }
            else if (imgs.Count < snds.Count || (imgs.Count == snds.Count && imgs.Count != 0 && snds.Count != 0))   // if Snds has as many or more then Imgs
            {
                for (int i = snds.Count - 1; i >= 0; i--)
                {
                    string snd = snds[i];
                    for (int x = imgs.Count - 1; x >= 0; x--)
                    {
                        string img = imgs[x];
                        string imgKey = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(img), System.IO.Path.GetFileNameWithoutExtension(img));
                        string sndKey = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(snd), System.IO.Path.GetFileNameWithoutExtension(snd));
                        if (imgKey == sndKey)
                        {
                            returnMacros.Add(new Macro(img, snd));
                            imgs.RemoveAt(x);
                            snds.RemoveAt(i);
                            break;  // this sound is taken, so another image of its name stays for the second iteration
                        }
                    }
                }
            }

            // Leftovers from name matching are shuffled again, so the pairs made below are random.
            imgs.Shuffle();
            snds.Shuffle();

            // second iteration of creating the list of macros
            // pairas up any imgs and sounds left over from first iteration
            if (imgs.Count > snds.Count)
            {
                for (int i = imgs.Count - 1; i >= 0; i--)
                {
                    string img = imgs[i];
                    for (int x = snds.Count - 1; x >= 0; x--)
                    {
                        string snd = snds[x];
                        returnMacros.Add(new Macro(img, snd));
                        imgs.RemoveAt(i);
                        snds.RemoveAt(x);
                    }
                }
            }
            else if (imgs.Count < snds.Count || (imgs.Count < snds.Count && imgs.Count != 0 && snds.Count != 0))
            {
                for (int i = snds.Count - 1; i >= 0; i--)
                {
                    string snd = snds[i];
                    for (int x = imgs.Count - 1; x >= 0; x--)
                    {
                        string img = imgs[x];
                        returnMacros.Add(new Macro(img, snd));
                        imgs.RemoveAt(x);
                        snds.RemoveAt(i);
                    }
                }
            }
            else if (imgs.Count == snds.Count)
            {
                // With equal counts, images and sounds are paired by index. Both lists were
                // shuffled, so the pairings are random.
                for (int i = 0; i < imgs.Count; i++)
                {
                    returnMacros.Add(new Macro(imgs[i], snds[i]));
                }
            }

            // The final shuffle keeps the playing order from following the order in which pairs
            // were made.
            returnMacros.Shuffle();

            return returnMacros;
        }

        /// <summary>
        /// Walks the folder tree breadth first with a queue rather than recursion. Results come
        /// lazily, each folder's files before its subfolders. A missing or unreadable folder throws
        /// from Directory.GetFiles while the results are being enumerated.
        /// </summary>
        public static IEnumerable<string> GetFileList(string fileSearchPattern, string rootFolderPath)
        {
            Queue<string> pending = new Queue<string>();
            pending.Enqueue(rootFolderPath);
            string[] tmp;
            while (pending.Count > 0)
            {
                rootFolderPath = pending.Dequeue();
                tmp = Directory.GetFiles(rootFolderPath, fileSearchPattern);
                for (int i = 0; i < tmp.Length; i++)
                {
                    yield return tmp[i];
                }
                tmp = Directory.GetDirectories(rootFolderPath);
                for (int i = 0; i < tmp.Length; i++)
                {
                    pending.Enqueue(tmp[i]);
                }
            }
        }
    }
}
