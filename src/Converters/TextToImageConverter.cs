/*
 * Converts a file name into the Windows shell icon for its extension, as a one-way WPF binding
 * converter. Convert asks SHGetFileInfo for the icon of a normal file with that extension. Because
 * the use-file-attributes flag is set, the file itself is never opened. The native icon is then
 * turned into a BitmapSource and its handle destroyed.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Contacts.ApplicationLayer.Converters
{
    public class TextToImageConverter : IValueConverter
    {
        private const uint FLAG_ICON = 0x100;
        private const uint FLAG_USEFILEATTRIBUTES = 0x10;
        private const uint FLAG_FILE_ATTRIBUTE_NORMAL = 0x80;
        private const uint flags = FLAG_ICON | FLAG_USEFILEATTRIBUTES;
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var info = new SHFILEINFO();
            // Only the extension is passed, so "report.pdf" is looked up as ".pdf" whether or not
            // such a file exists.
            SHGetFileInfo(Path.GetExtension((string)value), FLAG_FILE_ATTRIBUTE_NORMAL, ref info,
                (uint)Marshal.SizeOf(info), flags);

            var targetSource = Imaging.CreateBitmapSourceFromHIcon(info.hIcon, Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());

            // SHGetFileInfo hands over an icon handle that the caller must free. It is released
            // only after the BitmapSource has been created from it.
            DestroyIcon(info.hIcon);

            return targetSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        [DllImport("Shell32.dll", EntryPoint = "SHGetFileInfo", SetLastError = false, CharSet = CharSet.Ansi)]
        private static extern IntPtr SHGetFileInfo(
            string pszPath,
            uint dwFileAttributes,
            ref SHFILEINFO psfi,
            uint cbFileInfo,
            uint uFlags);

        [DllImport("User32.dll", EntryPoint="DestroyIcon")]
        static extern int DestroyIcon( IntPtr hIcon );

        /// <summary>
        /// The field order and fixed string lengths determine the marshaled size passed to
        /// SHGetFileInfo as cbFileInfo.
        /// </summary>
        private struct SHFILEINFO
        {
            public const int NAMESIZE = 80;
            public IntPtr hIcon;
            public int iIcon;

            public uint dwAttributes;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string szDisplayName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = NAMESIZE)]
            public string szTypeName;
        }
    }
}
