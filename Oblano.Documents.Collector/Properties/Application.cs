using System;
using System.Configuration;

namespace Oblano.Documents.Collector.Properties
{
    /// <summary>
    /// The program's settings, read from the applicationSettings section of its App.config.
    /// </summary>
    public sealed class Application : ApplicationSettingsBase
    {
        public static Application Default { get; } = (Application)Synchronized(new Application());

        /// <summary>
        /// Base address of the cloud API.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("http://localhost:5080/")]
        public string EvotorApiBase => (string)this[nameof(EvotorApiBase)];

        /// <summary>
        /// How many times a document is sent to the front before it is marked not created.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("3")]
        public int ExchangeMaxRetryCount => (int)this[nameof(ExchangeMaxRetryCount)];

        /// <summary>
        /// Base address of the plug-in's services in the POS front.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("net.tcp://localhost:3363/oblano.resto.remote")]
        public string FrontServiceBase => (string)this[nameof(FrontServiceBase)];

        /// <summary>
        /// Base address on which the collector serves the client.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("net.pipe://localhost/oblano.service.remote")]
        public string ServiceBase => (string)this[nameof(ServiceBase)];

        /// <summary>
        /// How often the collector looks whether the cafe session is due to open or close.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("00:01:00")]
        public TimeSpan ScheduleInterval => (TimeSpan)this[nameof(ScheduleInterval)];

        /// <summary>
        /// How often the receipts exchange runs by itself.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("00:05:00")]
        public TimeSpan ExchangeInterval => (TimeSpan)this[nameof(ExchangeInterval)];

        /// <summary>
        /// How far back the exchange that runs by itself looks for receipts.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("1.00:00:00")]
        public TimeSpan ExchangePeriod => (TimeSpan)this[nameof(ExchangePeriod)];
    }
}
