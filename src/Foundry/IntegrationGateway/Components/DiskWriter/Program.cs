using Foundry.IntegrationGateway.Common;
using Foundry.IntegrationGateway.Common.ClientApi;
using System;
using System.IO;
using System.Text;

namespace Foundry.IntegrationGateway.Components.DiskWriter
{
    public class Program : Starter
    {
        private MqReader _fromMq;

        public Program()
        {
            LifeSpan = App<Settings>.Instance.LifeSpan;
        }

        static void Main(string[] args) => Start<Program>(args);

        protected override void Initialize(string[] args = null)
        {
            _fromMq = App<MqSettings>.Instance.CreateFromEndPoint();
            _fromMq.ReadFrom((payload) =>
            {
                // Bytes are decoded with the platform default encoding before JSON parsing; the
                // raw bytes, not this string, are what get written to disk.
                var json = Encoding.Default.GetString(payload);
                dynamic order = Utils.DeseSerializeFromJson(json);

                // OrderType and CustomerOrderNumber are read dynamically, so a message lacking
                // either throws here before any file is written.
                _fromMq.WriteTags (new LoggingHelper { DocType = order.OrderType.ToString(), Reference = order.CustomerOrderNumber.ToString(), Payload=json , PoolId = App<MqSettings>.Instance.FromQueue?.PoolId, OrchestrationId = App<MqSettings>.Instance.OrchestrationId?.ToString(), SourceQueue = _fromMq.ReadFromQueueName});

                // File name is the current local tick count plus the configured extension with any
                // '*' removed, so a pattern like "*.json" yields e.g. "637000000000000000.json"; while
                // that file exists the count is raised by one, so no earlier message is overwritten.
                var ticks = DateTime.Now.Ticks;
                string path;
                while (File.Exists(path = Path.Combine(App<Settings>.Instance.Path, $"{ticks++}{App<Settings>.Instance.FileExtension.Replace("*", "")}"))) { }
                File.WriteAllBytes(path, payload);
                ReportConsole($"{payload.Length} bytes read from [{_fromMq.ReadFromQueueName}] - Written to {path}"); return AknowledgeStatus.OK;
            });
        }
        protected override void Stop() => _fromMq.Dispose();
    }
}
