namespace ScalesTerminal.Properties
{
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Строго типизированный доступ к изображениям Resources.resx
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("ScalesTerminal.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        private static Bitmap GetBitmap(string _name)
        {
            return (Bitmap)ResourceManager.GetObject(_name, Culture);
        }

        internal static Bitmap Dialog { get { return GetBitmap("Dialog"); } }
        internal static Bitmap DialogForm { get { return GetBitmap("DialogForm"); } }
        internal static Bitmap SettingsTare { get { return GetBitmap("SettingsTare"); } }
        internal static Bitmap SettingsHotKey { get { return GetBitmap("SettingsHotKey"); } }
        internal static Bitmap SettingsParam { get { return GetBitmap("SettingsParam"); } }
        internal static Bitmap SettingsCalibrate { get { return GetBitmap("SettingsCalibrate"); } }
        internal static Bitmap Radio_On { get { return GetBitmap("Radio_On"); } }
        internal static Bitmap Radio_Off { get { return GetBitmap("Radio_Off"); } }
    }
}
