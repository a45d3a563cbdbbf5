// Stand-in for the Kuando Busylight SDK (Busylight.dll, shipped with the USB presence lamp): only the members the
// client calls. The lamp is a USB device and is not rebuilt: this stand-in accepts the commands, lights
// nothing and reports no sound support.
namespace Busylight
{
    public enum BusylightSoundClip
    {
        OpenOffice,
        Quiet,
        Funky,
        FairyTale,
        KuandoTrain,
        TelephoneNordic,
        TelephoneOriginal,
        TelephonePickMeUp
    }

    public enum BusylightVolume
    {
        Mute,
        Low,
        Middle,
        High,
        Max
    }

    /// <summary>A lamp colour, each channel on a 0-100 scale.</summary>
    public class BusylightColor
    {
        public static BusylightColor Off => new BusylightColor();

        public int RedRgbValue { get; set; }
        public int GreenRgbValue { get; set; }
        public int BlueRgbValue { get; set; }
    }

    public class BusylightEventType
    {
        public bool IsAlertPriority { get; set; }
        public List<string> EventNames { get; set; } = new List<string>();
    }

    public class BusylightHubDataSourceParameter
    {
        public string DataSourceName { get; set; }
        public Dictionary<string, BusylightEventType> eventnames { get; set; } = new Dictionary<string, BusylightEventType>();
    }

    public class BusylightHubPriorityParameter
    {
        public bool enabled { get; set; }
        public bool IsAlertPriority { get; set; }
        public string sender { get; set; }
        public string eventtype { get; set; }
        public List<string> eventnames { get; set; } = new List<string>();
    }

    public class KuandoSDK
    {
        public KuandoSDK(string applicationName) { }

        public string LightEventType { get; set; }
        public string AlertEventType { get; set; }
        public bool IsSoundSupported => false;

        public void RegisterDataSource(BusylightHubDataSourceParameter dataSource) { }
        public void CreateInitialPriority(BusylightHubPriorityParameter priority) { }
        public void Light(BusylightColor color) { }
        public void Blink(BusylightColor color, int onTime, int offTime) { }
        public void Alert(BusylightColor color, BusylightSoundClip sound, BusylightVolume volume) { }
    }
}
