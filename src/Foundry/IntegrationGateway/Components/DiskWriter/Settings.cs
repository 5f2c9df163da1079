/*
 * Holds the disk writer's output folder, file extension and lifespan settings, plus a log record
 * tagging each message with its order type and customer order number.
 */
using Foundry.IntegrationGateway.Common.ClientApi;
using System;

namespace Foundry.IntegrationGateway.Components.DiskWriter
{
    public class Settings : AppSettings
    {
        public string Path { get; set; }
        /// <summary>
        /// Any '*' is stripped before use, so "*.json" appends ".json" to each tick-count file
        /// name.
        /// </summary>
        public string FileExtension { get; set; }
        public TimeSpan LifeSpan { get; set; }
    }
    public class LoggingHelper:CommonPayloadTransaction
    {

        public string Reference { get; set; }
        public string DocType { get; set; }    }
}
