/*
 * Draws an image scaled to a given size and paints every pixel outside a central circle with a
 * border color, giving a round picture that is saved as a JPEG file. The index, compared with
 * imageIndex.GREEN_IMAGE, selects between a two-band edge and a plain one.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace FendaRio.Common
{
    internal class RadPic
    {
        public void RadiousPic(string path, Image img, Rectangle rec, Size size, System.Drawing.Color color, int index)
        {
            using (Bitmap bitmap = new Bitmap(size.Width, size.Height))
            {
                using (Graphics graphic = Graphics.FromImage(bitmap))
                {
                    graphic.DrawImage(img, 0, 0, bitmap.Width, bitmap.Height);

                    int radius = System.Math.Min(bitmap.Width, bitmap.Height) / 2;
                    PointF circleCenter = new PointF(bitmap.Width / 2f, bitmap.Height / 2f);
                    for (int i = 0; i < bitmap.Height; i++)
                    {
                        for (int j = 0; j < bitmap.Width; j++)
                        {
                            // Distances are compared squared, with each Pow term cast to int
                            // separately. Example: a 100x60 bitmap has radius 30 and center
                            // (50,30). Pixel (50,0) has d²=900, which is at least 676 (26²), so it
                            // is tested further.
                            if ((int)System.Math.Pow(radius - 4, 2) <= (int)System.Math.Pow((j * 1.0) - circleCenter.X, 2) + (int)System.Math.Pow((i * 1.0) - circleCenter.Y, 2))
                            {
                                if (index == imageIndex.GREEN_IMAGE)
                                {
                                    // Green case: with d²=900 greater than 841 (29²), the pixel
                                    // takes the border color. Pixels with d² from 676 to 841 form
                                    // a ring that SetPixel replaces with the fixed low-alpha
                                    // green; it does not blend.
                                    if ((int)System.Math.Pow(radius - 1, 2) < (int)System.Math.Pow((j * 1.0) - circleCenter.X, 2) + (int)System.Math.Pow((i * 1.0) - circleCenter.Y, 2))
                                    {
                                        bitmap.SetPixel(j, i, color);
                                    }
                                    else
                                    {
                                        bitmap.SetPixel(j, i, System.Drawing.Color.FromArgb(1, 0, 193, 138)); // 使用一些透明的颜色
                                    }
                                }
                                else
                                {
                                    // Other case: only d² above 900 (30²) gets the color, so pixel
                                    // (50,0) with d² exactly 900 keeps the drawn image.
                                    if ((int)System.Math.Pow(radius, 2) < (int)System.Math.Pow((j * 1.0) - circleCenter.X, 2) + (int)System.Math.Pow((i * 1.0) - circleCenter.Y, 2))
                                    {
                                        bitmap.SetPixel(j, i, color);
                                    }
                                }
                            }
                        }
                    }
                }
                bitmap.Save(path, ImageFormat.Jpeg);
            }
        }
    }
}
