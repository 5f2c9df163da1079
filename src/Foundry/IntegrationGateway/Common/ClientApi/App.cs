using Newtonsoft.Json.Linq;
using System;
using System.IO;

namespace Foundry.IntegrationGateway.Common.ClientApi
{
    public abstract class AppSettings
    {
    }

    /// <summary>
    /// One settings object per type and process, read from the section of appsettings.json that bears the type's name.
    /// </summary>
    public static class App<T> where T : AppSettings
    {
        public static T Instance { get; } = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json")))[typeof(T).Name].ToObject<T>();
    }
}
