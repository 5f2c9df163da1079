/*
 * Settings that App<MqSettings> reads from the MqSettings section. CreateFromEndPoint opens an
 * MqReader on EndPoint and FromQueue.Name, so FromQueue must be present.
 */
using System;

namespace Foundry.IntegrationGateway.Common.ClientApi
{
    public class MqSettings : AppSettings
    {
        /// <summary>
        /// The broker's amqp URI.
        /// </summary>
        public string EndPoint { get; set; }
        public QueueSettings FromQueue { get; set; }
        public Guid? OrchestrationId { get; set; }

        public MqReader CreateFromEndPoint() => new MqReader(EndPoint, FromQueue.Name);
    }

    public class QueueSettings
    {
        public string Name { get; set; }
        public string PoolId { get; set; }
    }
}
