/*
 * Static helpers used across the library: parsing address:port text, storing typed application
 * settings, converting times to and from a 12-digit year-month-day-hour-minute string, naming and
 * sizing files in isolated storage, reading device and app identifiers, queuing navigation on the
 * UI thread, searching the visual tree, resizing and rotating bitmaps, and normalising phone
 * numbers by country code. Apart from the ContactsInfo record, the classes hold no instance state;
 * HelperUIElement keeps one static flag. Several helpers catch every exception, log its message
 * through Logger and return a fallback value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.IO.IsolatedStorage;
using System.ComponentModel;
using Microsoft.Phone.Info;
using System.Windows;
using QuickTransferLibV2.Logs;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Reflection;
using QuickTransferLibV2.Configs;
using System.Windows.Threading;
using Microsoft.Phone.Controls;

namespace QuickTransferLibV2.Misc
{
    public class HelperMisc
    {

        /// <summary>
        /// Splits on ':' with empty pieces dropped and builds an endpoint only when exactly two
        /// pieces remain, such as an IPv4 address followed by ":8080". A missing port or IPv6 text
        /// with several colons gives a different count and returns null, while an unparsable
        /// address or port throws from IPAddress.Parse or Convert.ToInt32.
        /// </summary>
        public static IPEndPoint GetIPEndPoint(string ipInfo)
        {
            string[] splitStr = new string[] { ":" };
            string[] IPAndPort = ipInfo.Split(splitStr, StringSplitOptions.RemoveEmptyEntries);
            if (IPAndPort.Length == 2)
            {
                IPAddress ipAdress = IPAddress.Parse(IPAndPort[0]);
                return new IPEndPoint(ipAdress, Convert.ToInt32(IPAndPort[1]));
            }
            return null;
        }
    }

    public class HelperAppSetting
    {
        /// <summary>
        /// Replaces any earlier value under the key and calls Save immediately instead of leaving
        /// the write to a later save.
        /// </summary>
        public static void SaveSetting<T>(string keys, T value)
        {
            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings[keys] = value;
            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Save();
        }

        /// <summary>
        /// Returns default(T), that is null, 0 or false, when the key is absent, so a missing key
        /// looks the same as a stored default.
        /// </summary>
        public static T GetSetting<T>(string keys)
        {
            T tmpResult = default(T);
            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.TryGetValue<T>(keys,out  tmpResult);
            return tmpResult;
        }
    }


    public class HelperDateTime
    {
        //获得给定DateTime的字符串格式，年月日时分
        public static string GetFormatDateTime(DateTime dt)
        {
            // Pads the year to four digits and month, day, hour and minute to two each, giving 12
            // characters with seconds dropped; 9:05 ends the string as "0905".
            return dt.Year.ToString("D4") + dt.Month.ToString("D2") +
                   dt.Day.ToString("D2") + dt.Hour.ToString("D2") + dt.Minute.ToString("D2");
        }

        //根据 年月日时分，返回DateTime格式
        public static DateTime GetDateTimeFormString(string timeString)
        {
            // Reads fixed positions of the GetFormatDateTime layout: characters 0-3 year, 4-5
            // month, 6-7 day, 8-9 hour, 10-11 minute. Shorter text throws from Substring, and
            // out-of-range fields throw from the DateTime constructor.
            var tmpdt = new DateTime(Convert.ToInt32(timeString.Substring(0, 4)),
                                     Convert.ToInt32(timeString.Substring(4, 2)),
                                     Convert.ToInt32(timeString.Substring(6, 2)),
                                     Convert.ToInt32(timeString.Substring(8, 2)),
                                     Convert.ToInt32(timeString.Substring(10, 2)),
                                     Convert.ToInt32(new Random().Next(0, 59)),
                                     0,
                                     DateTimeKind.Local);

            return tmpdt;
        }
        
    }

    public class HelperFile
    {
        /// <summary>
        /// 返回存储文件的大小
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static long GetFileSize(string filePath)
        {
            // Opens the file read-only with shared read access and returns its length in bytes;
            // any failure, such as a missing file, is logged and becomes -1.
            try
            {
                using(IsolatedStorageFileStream isFilestream = GlobalConfigInstance.m_IsolatedStorage.
                OpenFile(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    return isFilestream.Length;
                }
            }
            catch(Exception e)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION,e.Message);
            }

            return -1;
        }

        /// <summary>
        /// Keeps only the name after the last slash of the URL and puts it under the thumbnail or
        /// full-size faces folder, so a URL ending in /a/b.png maps to the folder plus "/b.png";
        /// URLs with the same final name share one local path.
        /// </summary>
        public static string GetFaceImagePath(string serverURL, bool bIsThumb = false)
        {
            if (bIsThumb)
            {
                return DirectoryConst.m_FacesThumbDir + "/" + Path.GetFileName(serverURL);
            }
            else
            {
                return DirectoryConst.m_FacesImageDir + "/" + Path.GetFileName(serverURL);
            }
        }

        /// <summary>
        /// Same naming rule as GetFaceImagePath, with the received-image folders.
        /// </summary>
        public static string GetReceiveImagePath(string serverURL, bool bIsThumb = false)
        {
            if (bIsThumb)
            {
                return DirectoryConst.m_ReceiveThumbDir + "/" + Path.GetFileName(serverURL);
            }
            else
            {
                return DirectoryConst.m_ReceiveImageDir + "/" + Path.GetFileName(serverURL);
            }
        }

        /// <summary>
        /// Same naming rule, with the club folders.
        /// </summary>
        public static string GetShareImagePath(string serverURL, bool bIsThumb = false)
        {
            if (bIsThumb)
            {
                return DirectoryConst.m_ClubThumbDir + "/" + Path.GetFileName(serverURL);
            }
            else
            {
                return DirectoryConst.m_ClubImageDir + "/" + Path.GetFileName(serverURL);
            }
        }
    }


    public class HelperDevice
    {
        /// <summary>
        /// 获得设备的屏幕分辨率
        /// 控制器中使用了系统的API，但是相比手机上的分辨率要小20像素
        /// 在调用System.Windows.Matrix.Create方法，最终生成TransformMatrix的Width和Height
        /// </summary>
        /// <returns></returns>
        public static Int32 GetLcdSize()
        {
            // Packs the rounded content width into the upper 16 bits and the height into the lower
            // 16. For 100 by 200 the value is 100 << 16 | 200 = 6553800; width is recovered with
            // >> 16 and height with & 0xFFFF.
            try
            {
                Int32 tmpWH = Convert.ToInt32(Application.Current.Host.Content.ActualWidth) << 16
                              | Convert.ToInt32(Application.Current.Host.Content.ActualHeight);
                return tmpWH;
            }
            catch (Exception e)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, e.Message);
            }

            // Fallback returned after any exception is logged; callers unpack it like a measured
            // value.
            return 0x1E00320;
        }


        /// <summary>
        /// 判断当前是否为设计模式
        /// </summary>
        /// <returns></returns>
        public static bool IsInDesignMode()
        {
            // A null flag is treated like true; only an explicit false reports that the code is
            // running outside the designer.
            bool? designModeValue = System.ComponentModel.DesignerProperties.IsInDesignTool;
            if (designModeValue == null)
            {
                return true;
            }

            if ((bool)designModeValue)
            {
                return true;
            }

            return false;
        }

        public static string GetApplicationVersion()
        {
            Version version = new AssemblyName(Assembly.GetExecutingAssembly().FullName).Version;
            string versionString = string.Format("V{0}.{1}.{2}.{3}",
                                     version.Major,
                                     version.Minor,
                                     version.Build,
                                     version.Revision);

            return versionString;
        }

        public static string GetDeviceGUID()
        {
            //目前Wp7的唯一DeviceId为32字节
            byte[] devicdID = DeviceExtendedProperties.GetValue("DeviceUniqueId") as byte[];
            // BitConverter.ToString writes each byte as two hex digits joined by dashes; removing
            // the dashes leaves two characters per byte, so bytes 0x0A 0xFF become "0AFF".
            string uniqID = BitConverter.ToString(devicdID).Replace("-", "");

            return uniqID;
        }

        public static string GetVNString()
        {
            // Major and minor are written back to back without a separator, so major 7 and minor
            // 10 give "710".
            int os_major = System.Environment.OSVersion.Version.Major;
            string os_version = os_major.ToString() + System.Environment.OSVersion.Version.Minor.ToString();


            Int32 lcd_size = HelperDevice.GetLcdSize();

            string brand_name = DeviceStatus.DeviceManufacturer + "-" + DeviceStatus.DeviceName;

            Version version = new AssemblyName(Assembly.GetExecutingAssembly().FullName).Version;

            // Joins eight fields with '#': the constant 6, the OS digits, the packed size from
            // GetLcdSize, manufacturer and device name joined by '-', the assembly's Major, Minor
            // and Revision (Build is left out), and a trailing 0.
            string strVN = string.Format(@"{0}#{1}#{2}#{3}#{4}#{5}#{6}#{7}", 
                6, os_version, lcd_size, brand_name, version.Major, version.Minor, version.Revision, 0);

            return strVN;
        }

    }

    public partial class HelperUIElement
    {
        public static Dispatcher GetCurrentDispatcher()
        {
            return Deployment.Current.Dispatcher;
        }

        /// <summary>
        /// Plain static flag with no logic of its own; false until a caller sets it.
        /// </summary>
        public static bool IsOnReceivePage
        {
            get;
            set;
        }

        /// <summary>
        /// 处理页面跳转之执行导航的时候，异常捕获处理
        /// </summary>
        static public void TryNavigateToPage(Uri uri)
        {

            // Queues the navigation on the UI dispatcher so that any thread can call this. The
            // method returns before navigation happens, and exceptions from Navigate are logged
            // inside the queued work instead of reaching the caller. If the root visual is not a
            // PhoneApplicationFrame, nothing happens.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                try
                {

                    PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
                    if (frame != null)
                    {
                        frame.Navigate(uri);
                    }

                }
                catch (Exception e)
                {
                    Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, e.Message);
                }
            });
        }

        /// <summary>
        /// 用于在ScrollView控件里面寻找到ScrollView内部控件的ScrollViewr控件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static T GetVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            // Depth-first search in child order: each child is tested before its own descendants,
            // and the first match wins. The parent itself is never tested, and null comes back
            // when no descendant is a T.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child != null && child is T)
                {
                    return (T)child;
                }
                T childOfChild = GetVisualChild<T>(child);
                if (childOfChild != null)
                    return childOfChild;
            }
            return null;
        }

        /// <summary>
        /// 返回类型为const的元素列表
        /// 用于寻找WrapPanel内部元素类型为const的元素列表
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static List<T> GetVisualChildCollection<T>(object parent) where T : UIElement
        {
            // Always returns a list, possibly empty, filled by the overload that takes the target
            // list; a parent that is not a DependencyObject is passed on as null by the as cast.
            List<T> visualCollection = new List<T>();
            GetVisualChildCollection(parent as DependencyObject, visualCollection);
            return visualCollection;
        }

    }



    public class HelperImage
    {
        /// <summary>
        /// Values count quarter turns; GetRotatedWriteableBitmap handles only these three and
        /// returns null for anything else.
        /// </summary>
        public enum ROTATE_ANGLE
        {
            ROTATE_90 = 1,
            ROTATE_180 = 2,
            ROTATE_270 = 3,
        }

        /// <summary>
        /// 将原始图片按照长宽比例存储到指定长度和宽度之内
        /// 用于拍摄图片之后存储
        /// 将原始图片缩略到指定大小的图片
        /// </summary>
        /// <param name="srcImage"></param>
        /// <param name="minLength"></param>
        /// <param name="bZoomToLarge"></param>
        /// <returns></returns>
        public static BitmapImage GetZoomImage(BitmapImage srcImage, int minLength, bool bZoomToLarge = false)
        {
            // Scales so that the shorter side becomes minLength and the longer side keeps the
            // aspect ratio. For a 3000x2000 source and minLength 500 the divisor is 2000/500 = 4,
            // giving 750x500. A square counts as landscape. When the short side is already below
            // minLength and bZoomToLarge is false, minLength drops to it, so a 400x300 source with
            // minLength 500 stays 400x300.
            double srcWidth = srcImage.PixelWidth;
            double srcHeight = srcImage.PixelHeight;

            double destWidth = 0;
            double destHeight = 0;

            //ExifReader  suppress thumbnail
            srcImage.CreateOptions = BitmapCreateOptions.None;
            WriteableBitmap wbPicture = new WriteableBitmap(srcImage);

            MemoryStream  ms = new MemoryStream();

            if (srcWidth >= srcHeight)
            {
                //源图片有高度小于 minLength，并且bZoomToLarge不为true
                if (srcHeight < minLength && !bZoomToLarge)
                {
                    minLength = Convert.ToInt32(srcHeight);
                }

                destWidth = srcWidth / (srcHeight / minLength);
                destHeight = minLength;
            }
            else
            {
                //源图片有宽度小于 minLength，并且bZoomToLarge不为true
                if (srcWidth < minLength && !bZoomToLarge)
                {
                    minLength = Convert.ToInt32(srcWidth);
                }

                destWidth = minLength;
                destHeight = srcHeight / (srcWidth / minLength);
            }

            // Encodes at quality 100 with orientation 0; the stream is rewound so the decoder
            // starts at the first JPEG byte.
            wbPicture.SaveJpeg(ms, Convert.ToInt32(destWidth), Convert.ToInt32(destHeight), 0, 100);
            ms.Seek(0, SeekOrigin.Begin);
            BitmapImage imgThumb = new BitmapImage();

            imgThumb.SetSource(ms);
            return imgThumb;
        }

        /// <summary>
        /// 按照长宽比例计算缩放尺寸并编码为Jpeg
        /// 返回源图片生成的WriteableBitmap
        /// </summary>
        /// <param name="srcImage"></param>
        /// <param name="minLength"></param>
        /// <param name="bZoomToLarge"></param>
        /// <returns></returns>
        public static WriteableBitmap GetZoomWritableImage(BitmapImage srcImage, int minLength, bool bZoomToLarge = false)
        {
            // Same short-side sizing as GetZoomImage, computed once through shortSide; the
            // re-decoded JPEG is wrapped in a new WriteableBitmap so the caller gets editable
            // pixels.
            double srcWidth = srcImage.PixelWidth;
            double srcHeight = srcImage.PixelHeight;

            double destWidth = 0;
            double destHeight = 0;

            //ExifReader  suppress thumbnail
            srcImage.CreateOptions = BitmapCreateOptions.None;
            WriteableBitmap wbPicture = new WriteableBitmap(srcImage);

            MemoryStream ms = new MemoryStream();

            bool bLandscape = srcWidth >= srcHeight;
            double shortSide = bLandscape ? srcHeight : srcWidth;

            //源图片短边小于 minLength，并且bZoomToLarge不为true
            if (shortSide < minLength && !bZoomToLarge)
            {
                minLength = Convert.ToInt32(shortSide);
            }

            if (bLandscape)
            {
                destWidth = srcWidth / (srcHeight / minLength);
                destHeight = minLength;
            }
            else
            {
                destWidth = minLength;
                destHeight = srcHeight / (srcWidth / minLength);
            }

            wbPicture.SaveJpeg(ms, Convert.ToInt32(destWidth), Convert.ToInt32(destHeight), 0, 100);
            ms.Seek(0, SeekOrigin.Begin);
            BitmapImage imgZoomed = new BitmapImage();
            imgZoomed.SetSource(ms);
            return new WriteableBitmap(imgZoomed);
        }

        /// <summary>
        /// 将一张图片按照指定的宽度进行缩放
        /// 仅仅向上缩，不支持向下缩小
        /// </summary>
        /// <param name="srcImage"></param>
        /// <param name="minLength"></param>
        /// <param name="bZoomToLarge"></param>
        /// <returns></returns>
        public static BitmapImage GetFixWidthZoomImage(BitmapImage srcImage, int minLength, bool bZoomToLarge = false)
        {
            // A null source returns null instead of throwing.
            if (srcImage == null)
            {
                return null;
            }
            
            double srcWidth = srcImage.PixelWidth;
            double srcHeight = srcImage.PixelHeight;

            double destWidth = 0;
            double destHeight = 0;

            //ExifReader  suppress thumbnail
            srcImage.CreateOptions = BitmapCreateOptions.None;
            WriteableBitmap wbPicture = new WriteableBitmap(srcImage);

            MemoryStream ms = new MemoryStream();

            // The clamp still checks the shorter side, but the output width is always set to
            // minLength. An 800x600 source with minLength 1000 and bZoomToLarge false clamps to
            // 600 and yields 600x450; a 600x800 source with minLength 300 yields 300x400.
            if (srcWidth >= srcHeight)
            {
                //源图片有高度小于 minLength，并且bZoomToLarge不为true
                if (srcHeight < minLength && !bZoomToLarge)
                {
                    minLength = Convert.ToInt32(srcHeight);
                }
            }
            else
            {
                //源图片有宽度小于 minLength，并且bZoomToLarge不为true
                if (srcWidth < minLength && !bZoomToLarge)
                {
                    minLength = Convert.ToInt32(srcWidth);
                }
            }

            destWidth = minLength;
            destHeight = srcHeight / (srcWidth / destWidth);
            wbPicture.SaveJpeg(ms, Convert.ToInt32(destWidth), Convert.ToInt32(destHeight), 0, 100);
            ms.Seek(0, SeekOrigin.Begin);
            
            BitmapImage imgThumb = new BitmapImage();

            imgThumb.SetSource(ms);
            return imgThumb;
        }

        /// <summary>
        /// 原始图片角度校正
        /// </summary>
        /// <param name="image"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static WriteableBitmap GetRotatedWriteableBitmap(WriteableBitmap image, ROTATE_ANGLE angle)
        {
            // Pixels is row-major, so column x of row y sits at PixelWidth * y + x; each branch
            // copies every source pixel to its rotated index.
            WriteableBitmap retImage = null;

            if (angle == ROTATE_ANGLE.ROTATE_90)
            {
                // A quarter turn swaps width and height, and source (x, y) goes to row x, column
                // newWidth - 1 - y, turning the image clockwise. In a 2-wide, 3-tall source, pixel
                // x 1, y 0 lands at 3*1 + 2 = 5: row 1, column 2 of the 3-wide result.
                retImage = new WriteableBitmap(image.PixelHeight, image.PixelWidth);

                for (int y = 0; y < image.PixelHeight; y++)
                {
                    for (int x = 0; x < image.PixelWidth; x++)
                    {
                        retImage.Pixels[(retImage.PixelWidth) * x + (retImage.PixelWidth - 1 - y)] = image.Pixels[image.PixelWidth * y + x];
                    }
                }
            }
            else if (angle == ROTATE_ANGLE.ROTATE_180)
            {
                // A half turn keeps the size and mirrors both axes: (x, y) goes to (width - 1 - x,
                // height - 1 - y).
                retImage = new WriteableBitmap(image.PixelWidth, image.PixelHeight);

                for (int y = 0; y < image.PixelHeight; y++)
                {
                    for (int x = 0; x < image.PixelWidth; x++)
                    {
                        retImage.Pixels[(retImage.PixelWidth) * (retImage.PixelHeight - 1 - y) + (retImage.PixelWidth - 1 - x)] = image.Pixels[image.PixelWidth * y + x];
                    }
                    
                }
            }
            else if(angle ==  ROTATE_ANGLE.ROTATE_270) 
            {
                // Source (x, y) goes to row newHeight - 1 - x, column y, one quarter
                // counter-clockwise, so the top-left pixel ends at the bottom-left.
                retImage = new WriteableBitmap(image.PixelHeight, image.PixelWidth);

                for (int y = 0; y < image.PixelHeight; y++)
                {
                    for (int x = 0; x < image.PixelWidth; x++)
                    {
                        retImage.Pixels[(retImage.PixelWidth) * (retImage.PixelHeight - 1 - x) + y] = image.Pixels[image.PixelWidth * y + x];
                    }
                }
            }

            return retImage;
        }

        //判断图片是否是上传支持格式
        public static bool IsSupportedImageType(string path)
        {
            // Only the final extension counts, compared in lower case, so "photo.JPG" passes while
            // ".jpeg", ".gif" and names without an extension fail; rejected paths that do have an
            // extension are logged at DEBUG level.
            string ext = System.IO.Path.GetExtension(path);

            if (string.IsNullOrEmpty(ext))
            {
                return false;
            }

            ext = ext.ToLower();
            if (ext.Equals(".jpg") ||
                ext.Equals(".png") ||
                ext.Equals(".bmp")
                )
            {
                return true;
            }

            Logger.LoggerToFile(LOGGER_LEVEL.DEBUG, path);
            return false;
        }
    }

   
    
    public class HelperPhoneNumber
    {
        /// <summary>
        /// 如果是00开头，那么判断是否是某个地区的区号
        /// 如果是+开头，那么直接判断是否是某个地区的区号
        /// 如果都不是，那么检查１位和２位是不是电话号码－－中国大陆
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <returns></returns>
        public static string GetLocationCode(string phoneNumber)
        {
            if (string.IsNullOrEmpty(phoneNumber))
            {
                return string.Empty;
            }

            //0086,001,0044,00852,00853,0081,0082,00886
            //1,86,44,852,853,81,82,886
            string[] locationCode =
            {
                 "1","86","44","852","853","81","82","886"
            };

            // Leading zeros are trimmed from the RemoveUnNumberChars result, so a "00" prefix
            // leaves the country digits at the front.
            string unNumberRemovedPhoneNum = RegexFormat.RemoveUnNumberChars(phoneNumber).TrimStart('0');

            if (phoneNumber.StartsWith("+") || phoneNumber.StartsWith("00"))
            {
                // Codes are tried in array order and the first prefix match wins: digits
                // 0085212345678 trim to 85212345678, miss "1", "86" and "44", and match "852",
                // returning "00852". Trimmed digits starting with 1 always give "001".
                foreach (string code in locationCode)
                {
                    if (unNumberRemovedPhoneNum.StartsWith(code))
                    {
                        return "00" + code;
                    }
                }
            }
            else if (unNumberRemovedPhoneNum.StartsWith("86") && unNumberRemovedPhoneNum.Length == 13)
            {

                return "0086";
            }
            
            return string.Empty;
        }


        /// <summary>
        /// Follows GetLocationCode's rules but returns the digits with the matched code removed;
        /// leading zeros are trimmed only in the prefixed case.
        /// </summary>
        public static string RemoveLocationNumber(string phoneNumber)
        {
            if (string.IsNullOrEmpty(phoneNumber))
            {
                return string.Empty;
            }

            string unNumberRemovedPhoneNum = RegexFormat.RemoveUnNumberChars(phoneNumber);

            //0086,001,0044,00852,00853,0081,0082,00886
            //1,86,44,852,853,81,82,886
            string[] locationCode =
            {
                 "1","86","44","852","853","81","82","886"
            };
            if (phoneNumber.StartsWith("+") || phoneNumber.StartsWith("00"))
            {
                // After '+' and '0' are trimmed, the first matching code is cut off, so digits
                // 004420123 become 4420123 and then 20123; with no match, the trimmed digits come
                // back.
                unNumberRemovedPhoneNum = unNumberRemovedPhoneNum.TrimStart(new char[]{'+','0'});
                foreach (string code in locationCode)
                {
                    if (unNumberRemovedPhoneNum.StartsWith(code))
                    {
                        unNumberRemovedPhoneNum = unNumberRemovedPhoneNum.Remove(0, code.Length);
                        return unNumberRemovedPhoneNum;
                    }
                }
            }
            else if(unNumberRemovedPhoneNum.StartsWith("86") && unNumberRemovedPhoneNum.Length == 13)
            {
                unNumberRemovedPhoneNum = unNumberRemovedPhoneNum.Remove(0, 2);
                return unNumberRemovedPhoneNum;
            }

            return unNumberRemovedPhoneNum;
        }

        //不去除号码中的0086，保留号码长度，只规格化号码格式
        public static string FormatPhoneNumber(string phoneNumber)
        {
            // The logged-on user's Location, stripped of leading '0' and '+', is the home code. A
            // number with a known code becomes its local part for 0086, or the 00 code plus the
            // local part otherwise, whatever the home code is. Only numbers without a recognised
            // code depend on the home code: they stay as they are for a home starting with 86, and
            // otherwise gain "00" plus the home code, so home "0044" and number 12345 give
            // 004412345.
            try
            {
                string curUserLocationCode = GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.Location.TrimStart(new char[] { '0', '+' });
                string locationCode = GetLocationCode(phoneNumber);
                if (curUserLocationCode.StartsWith("86"))
                {
                    if (!string.IsNullOrEmpty(locationCode))
                    {
                        if (locationCode == "0086")
                        {
                            phoneNumber = RemoveLocationNumber(phoneNumber);
                        }
                        else
                        {
                            phoneNumber = locationCode + RemoveLocationNumber(phoneNumber);
                        }
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(locationCode))
                    {
                        if (locationCode == "0086")
                        {
                            phoneNumber = RemoveLocationNumber(phoneNumber);
                        }
                        else
                        {
                            phoneNumber = locationCode + RemoveLocationNumber(phoneNumber);
                        }
                    }
                    else
                    {
                        phoneNumber = "00" + curUserLocationCode + RemoveLocationNumber(phoneNumber);
                    }
                }
            }
            catch (Exception e)
            {
                // The error is logged, and the number as changed so far still goes through the
                // final digit filter.
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, e.Message);
            }


            return RegexFormat.RemoveUnNumberChars(phoneNumber);
        }


        /// <summary>
        /// Numbers with no recognised code, or with 0086, become "+86" plus the local digits;
        /// numbers with another known code come back exactly as passed in, unformatted.
        /// </summary>
        public static string GetChinesePhoneNumber(string phoneNumber)
        {
            //其他国家和地区的号码保留它的区号
            string locationCode = GetLocationCode(phoneNumber);

            if (string.IsNullOrEmpty(locationCode) || locationCode == "0086")
            {
                phoneNumber = "+86" + RemoveLocationNumber(phoneNumber);
            }

            return phoneNumber;
        }

    }

    /// <summary>
    /// Holds a contact's number and name, plus a Description made of the name and its GetPinYin
    /// text.
    /// </summary>
    public class ContactsInfo
    {
        public string PhoneNumber
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public override string ToString()
        {
            // The text holds the number, then the name and its GetPinYin result.
            return PhoneNumber + " " + Description;
        }


        public ContactsInfo(string phone, string name)
        {
            PhoneNumber = phone;
            Name = name;
            // Computed once here; changing Name later does not update Description.
            Description = Name + " " + PingYin.ChinesePingYin.GetPinYin(Name);
        }
    }
}
