/*
 * Defines the Macro holder and the list shuffle used on macro lists. Shuffle is a Fisher–Yates
 * shuffle drawing from a per-thread Random. A Macro keeps an image path, a sound path and an
 * optional image, all read-only after construction.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;


namespace MSPANotify
{
    internal static class MyExtensions
    {
        public static void Shuffle<T>(this IList<T> list)
        {
            int n = list.Count;
            while (n > 1)
            {
                n--;
                // k ranges from 0 to n inclusive, so an element may stay in place. With 3 items, n
                // takes the values 2 then 1, giving two swaps.
                int k = ThreadSafeRandom.ThisThreadsRandom.Next(n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }
    }

    /// <summary>
    /// One Random per thread, so Shuffle can run on several threads at once.
    /// </summary>
    internal static class ThreadSafeRandom
    {
        [System.ThreadStatic]
        private static System.Random _local;

        public static System.Random ThisThreadsRandom
        {
            // Each thread lazily creates its own Random, seeded from a new GUID's hash.
            get { return _local ?? (_local = new System.Random(System.Guid.NewGuid().GetHashCode())); }
        }
    }

    public class Macro
    {
        private string _imgString;
        private string _soundString;
        private Image _resourceImage;

        public Macro(string imgString, string soundString, Image resourceImage = null)
        {
            _imgString = imgString;
            _soundString = soundString;
            _resourceImage = resourceImage;

        }


        public string ImgString
        {
            get { return _imgString; } 
        }

        public string SoundString
        {
            get { return _soundString; }
        }

        public Image ResourceImage
        {
            get { return _resourceImage; }
        }
    }
}
