/*
 * Lazily creates and caches four BitmapImages from pack URIs, one for each ImgFlag value handled.
 * Each static field is filled on its first request, and the same instance is returned to every
 * later caller, so all users share one image object per flag.
 */
using System;
using System.Windows.Media.Imaging;


namespace FendaRio.views.Reward
{
    public class FlagTool
    {
        private static BitmapImage redimg = null;
        private static BitmapImage grayimg = null;
        private static BitmapImage topimg = null;
        private static BitmapImage bottomimg = null;

        /// <summary>
        /// These are absolute pack URIs, so new Uri(path) needs no UriKind.
        /// </summary>
        private static string grayPath = "pack://application:,,,/Res/images/Course/gray彩旗.png";
        private static string redPath = "pack://application:,,,/Res/images/Course/red彩旗.png";
        private static string topBgPath = "pack://application:,,,/Res/images/Course/奖励tips_top.png";
        private static string bottomBgPath = "pack://application:,,,/Res/images/Course/奖励tips_bottom.png";

        /// <summary>
        /// A flag with no matching case returns null. Example: the first GetImage(ImgFlag.RED)
        /// loads the red flag image into redimg, and the second call returns that stored object
        /// without loading it again.
        /// </summary>
        public static BitmapImage GetImage(ImgFlag nFlag)
        {
            BitmapImage img = null;
            switch (nFlag)
            {
                case ImgFlag.GRAY:
                    if (null == grayimg)
                        grayimg = new BitmapImage(new Uri(grayPath));
                    img = grayimg;
                    break;
                case ImgFlag.RED:
                    if (null == redimg)
                        redimg = new BitmapImage(new Uri(redPath));
                    img = redimg;
                    break;
                case ImgFlag.TOPBG:
                    if (null == topimg)
                        topimg = new BitmapImage(new Uri(topBgPath));
                    img = topimg;
                    break;
                case ImgFlag.BOTTOMBG:
                    if (null == bottomimg)
                        bottomimg = new BitmapImage(new Uri(bottomBgPath));
                    img = bottomimg;
                    break;
            }
            return img;
        }
    }
}
