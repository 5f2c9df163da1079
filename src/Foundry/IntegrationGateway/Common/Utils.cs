/*
 * Defines the handler acknowledgement status and parses JSON into an untyped dynamic value.
 */
using Newtonsoft.Json;

namespace Foundry.IntegrationGateway.Common
{
    public enum AknowledgeStatus
    {
        OK
    }

    public static class Utils
    {
        public static dynamic DeseSerializeFromJson(string json) => JsonConvert.DeserializeObject(json);
    }
}
