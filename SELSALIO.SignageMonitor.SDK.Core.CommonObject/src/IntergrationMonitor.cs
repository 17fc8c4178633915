/*
 * Holds one record of named text fields for a display: identity checks, power and input, picture
 * and sound settings, timers, tiling, auto configuration and white balance. It has no behaviour of
 * its own. Every value is a public string auto-property, so each one is read or written on its own
 * and stays null until a caller assigns it.
 */
#region Using Directives

#endregion
namespace SELSALIO.SignageMonitor.SDK.Core.CommonObject {
    public class IntergrationMonitor {
        /// <summary>
        /// Assigns nothing, so a fresh instance has every property null, and readers must allow for
        /// null.
        /// </summary>
        public IntergrationMonitor() { }

        public string Platform { get; set; }

        public string ModelNameCheck { get; set; }

        public string InstallationMenu { get; set; }

        public string MacAddressCheck { get; set; }

        public string SetIDCheck { get; set; }

        public string Power { get; set; }

        public string InputSelect { get; set; }

        public string AspectRatio { get; set; }

        public string PictureMode { get; set; }

        /// <summary>
        /// Stored as text, not a number, so any parsing or range check is left to whoever reads it.
        /// </summary>
        public string TemperatureValue { get; set; }

        public string FanFaultCheck { get; set; }

        public string LampCheck { get; set; }

        public string SerialNumberCheck { get; set; }

        public string SoftwareVersion { get; set; }

        public string ISMMode { get; set; }

        public string Contrast { get; set; }

        public string Brightness { get; set; }

        public string Tint { get; set; }

        public string ColorTemperature { get; set; }

        public string SmartBLUControlSchedule { get; set; }

        public string Speaker { get; set; }

        public string SoundMode { get; set; }

        public string Balance { get; set; }

        public string VolumeControl { get; set; }

        public string VolumeMute { get; set; }

        public string AutoVolume { get; set; }

        public string CurrentTime { get; set; }

        /// <summary>
        /// No format is enforced here, so this and CurrentTime hold whatever text the caller
        /// assigns.
        /// </summary>
        public string TimeHourMinuteSecond { get; set; }

        public string OnTimer { get; set; }

        public string OffTimer { get; set; }

        public string DPMSelect { get; set; }

        public string OSDSelect { get; set; }

        public string RemoteKeyLock { get; set; }

        public string PowerOnDelay { get; set; }

        public string Reset { get; set; }

        public string Upgrade { get; set; }

        /// <summary>
        /// The tile properties are independent strings, so setting TileMode changes neither
        /// TileModeCheck nor any size or position value.
        /// </summary>
        public string TileIDSet { get; set; }

        public string TileMode { get; set; }

        public string TileModeCheck { get; set; }

        public string TileNaturalMode { get; set; }

        public string TileHSize { get; set; }

        public string TileHPosition { get; set; }

        public string TileVSize { get; set; }

        public string TileVPosition { get; set; }

        public string AutoConfiguration { get; set; }

        public string WhiteBalanceRedGain { get; set; }

        public string WhiteBalanceRedOffset { get; set; }

        /// <summary>
        /// Anything that binds to this property by name must use the spelling WhiteBalanceGreeaGain
        /// exactly.
        /// </summary>
        public string WhiteBalanceGreeaGain { get; set; }

        public string WhiteBalanceGreenOffset { get; set; }

        public string WhiteBalanceBlueGain { get; set; }

        public string WhiteBalanceBlueOffset { get; set; }
    }
}
