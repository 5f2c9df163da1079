/*
 * Carries a message payload with its pool, orchestration and source queue; MqReader.WriteTags
 * prints it as JSON.
 */
namespace Foundry.IntegrationGateway.Common.ClientApi
{
    public class CommonPayloadTransaction
    {
        public string Payload { get; set; }
        public string PoolId { get; set; }
        public string OrchestrationId { get; set; }
        public string SourceQueue { get; set; }
    }
}
