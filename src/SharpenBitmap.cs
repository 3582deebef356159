/*
 * Sharpens a bitmap with a 5x5 kernel and returns a changed copy. The input is cloned, and the
 * clone is locked as 24-bit RGB and copied into a byte buffer. Each interior pixel is computed
 * from that unmodified buffer into a colour array, which is then written back through the buffer
 * into the clone. A two-pixel border keeps its original values, and an input that isn't a Bitmap
 * yields null.
 */
using System.Drawing;
using System;
namespace MSPANotify {
    public class SharpenBitmap {
        public static System.Drawing.Bitmap Sharpen(System.Drawing.Image image, double strength) {
            // The using block disposes the passed-in Bitmap, so only the returned clone stays
            // usable after this call.
            using(System.Drawing.Bitmap bmp = image as System.Drawing.Bitmap) {
                if(bmp != null) {
                    System.Drawing.Bitmap sharpenedImage = bmp.Clone() as System.Drawing.Bitmap;
                    int width = image.Width;
                    int height = image.Height;
                    double[,] filter = new double[,]
                    {
                        { -1, -1, -1, -1, -1},
                        { -1,  2,  2,  2, -1},
                        { -1,  2, 16,  2, -1},
                        { -1,  2,  2,  2, -1},
                        { -1, -1, -1, -1, -1},
                    };
                    // The weights sum to 16 (sixteen -1s, eight 2s and one 16), so strength/16
                    // scales the kernel to strength and 1 - strength keeps the rest of the
                    // original: a flat area at 100 with strength 0.5 gives 50 + 50 = 100.
                    double factor = 1.0 - strength;
                    double bias = strength / 16.0;
                    // Results go here rather than into buffer, so every window below still reads
                    // the original pixels.
                    System.Drawing.Color[,] result = new System.Drawing.Color[image.Width, image.Height];
                    if(sharpenedImage != null) {
                        // In the locked 24-bit layout each pixel is stored as blue, green, red,
                        // which puts red at offset 2; rows are Stride bytes apart, and that may
                        // include padding.
                        System.Drawing.Imaging.BitmapData sharpenedImageData = sharpenedImage.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
                                                                                                        System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                        int bytes = sharpenedImageData.Stride * height;
                        byte[] buffer = new byte[bytes];
                        System.Runtime.InteropServices.Marshal.Copy(sharpenedImageData.Scan0, buffer, 0, bytes);
                        int index = 0;
                        // These bounds keep the whole 5x5 window inside the image, so the modulo
                        // below never wraps; an image under 5 pixels wide or high comes back
                        // unchanged.
                        for(int pixelX = 2; pixelX < width - 2; pixelX++) {
                            for(int pixelY = 2; pixelY < height - 2; pixelY++) {
                                double red = 0.0, green = 0.0, blue = 0.0;
                                for(int filterX = 0; filterX < 5; filterX++) {
                                    for(int filterY = 0; filterY < 5; filterY++) {
                                        int imageX = (pixelX - 2 + filterX + width) % width;
                                        index = ((pixelY - 2 + filterY + height) % height * sharpenedImageData.Stride) + (3 * imageX);
                                        red += (buffer[index + 2]*filter[filterX, filterY]);
                                        green += (buffer[index + 1]*filter[filterX, filterY]);
                                        blue += (buffer[index + 0]*filter[filterX, filterY]);
                                    }//for
                                    index = (pixelY * sharpenedImageData.Stride) + (3 * pixelX);
                                    //Calculate new pixel value
                                    int rcolor = Math.Min(Math.Max((int)((bias * red) + (factor * buffer[index + 2])), 0), 255);
                                    int gcolor = Math.Min(Math.Max((int)((bias * green) + (factor * buffer[index + 1])), 0), 255);
                                    int bcolor = Math.Min(Math.Max((int)((bias * blue) + (factor * buffer[index + 0])), 0), 255);
                                    result[pixelX, pixelY] = System.Drawing.Color.FromArgb(rcolor, gcolor, bcolor);
                                }//for
                            }//for
                        }//for
                        for(int pixelX = 2; pixelX < width - 2; pixelX++) {
                            for(int pixelY = 2; pixelY < height - 2; pixelY++) {
                                index = (pixelY * sharpenedImageData.Stride) + (3 * pixelX);
                                //Set new pixel in buffer
                                buffer[index + 2] = result[pixelX, pixelY].R;
                                buffer[index + 1] = result[pixelX, pixelY].G;
                                buffer[index + 0] = result[pixelX, pixelY].B;
                            }//for
                        }//for
                        // Copying the buffer back and then unlocking is what makes the edits
                        // appear in sharpenedImage.
                        System.Runtime.InteropServices.Marshal.Copy(buffer, 0, sharpenedImageData.Scan0, bytes);
                        sharpenedImage.UnlockBits(sharpenedImageData);
                    }//if
                    return sharpenedImage;
                }//if
            }//using (Bitmap init)
            return null;
        }//Sharpen
    }//SharpenBitmap
}//MSPANotify
