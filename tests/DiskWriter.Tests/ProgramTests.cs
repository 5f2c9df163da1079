/*
 * Each test gets a uniquely named queue and a new temp folder, and the constructor points the
 * process-wide settings at them. The test then publishes messages, runs Program through
 * Starter.Start for three seconds, and inspects the folder and queue afterwards. Dispose deletes
 * both.
 */
using Foundry.IntegrationGateway.Common;
using Foundry.IntegrationGateway.Common.ClientApi;
using RabbitMQ.Client;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Foundry.IntegrationGateway.Components.DiskWriter.Tests
{
    // Runs against the RabbitMQ server that appsettings.json names; both tests stay in this class
    // because App<T>.Instance is one per process.
    public class ProgramTests : IDisposable
    {
        private static readonly TimeSpan LifeSpan = TimeSpan.FromSeconds(3);
        /// <summary>
        /// Uses the same broker endpoint as the code under test, so the queue this test declares is
        /// the one read.
        /// </summary>
        private readonly IConnection _connection = new ConnectionFactory { Uri = new Uri(App<MqSettings>.Instance.EndPoint) }.CreateConnection();
        private readonly IModel _channel;
        /// <summary>
        /// A fresh GUID name keeps messages left by earlier runs or the other test out of this
        /// queue.
        /// </summary>
        private readonly string _queue = $"diskwriter-test-{Guid.NewGuid()}";
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

        public ProgramTests()
        {
            _channel = _connection.CreateModel();
            _channel.QueueDeclare(_queue, durable: true, exclusive: false, autoDelete: false);
            // These singletons are shared by the whole process, so each test overwrites the
            // previous test's values here, before Run.
            App<Settings>.Instance.Path = _folder;
            App<Settings>.Instance.LifeSpan = LifeSpan;
            App<MqSettings>.Instance.FromQueue.Name = _queue;
        }

        public void Dispose()
        {
            _channel.QueueDelete(_queue);
            _connection.Close();
            Directory.Delete(_folder, true);
        }

        // Publishes the messages, then runs the program as Main does and returns how long it ran.
        private TimeSpan Run(params string[] messages)
        {
            foreach (var message in messages)
                _channel.BasicPublish("", _queue, null, Encoding.UTF8.GetBytes(message));
            var watch = Stopwatch.StartNew();
            Starter.Start<Program>(null);
            return watch.Elapsed;
        }

        [Fact]
        public void WritesEachMessageToAFileAndStopsAfterLifeSpan()
        {
            string[] messages = { "{\"OrderType\":\"PO\",\"CustomerOrderNumber\":\"1\"}", "{\"OrderType\":\"ASN\",\"CustomerOrderNumber\":\"2\",\"Lines\":[1]}" };

            var ran = Run(messages);

            var files = Directory.GetFiles(_folder);
            // Every written file must be named with digits followed by .json.
            Assert.All(files, f => Assert.Matches(@"^\d+\.json$", Path.GetFileName(f)));
            // Compared as sorted sets because the order of the files need not match the publish
            // order.
            Assert.Equal(messages.OrderBy(m => m), files.Select(File.ReadAllText).OrderBy(m => m));
            // Start sleeps for the full LifeSpan, so the elapsed time cannot be shorter.
            Assert.True(ran >= LifeSpan);
            // Zero messages left means every delivery was acked or rejected; zero consumers means
            // nothing is still subscribed after Stop.
            Assert.Equal(0u, _channel.MessageCount(_queue));
            Assert.Equal(0u, _channel.ConsumerCount(_queue));
        }

        [Fact]
        public void DropsABadMessageAndGoesOn()
        {
            const string good = "{\"OrderType\":\"PO\",\"CustomerOrderNumber\":\"3\"}";

            // The first message has no CustomerOrderNumber; only the second should produce a file,
            // and both must leave the queue.
            Run("{\"OrderType\":\"PO\"}", good);

            Assert.Equal(good, File.ReadAllText(Assert.Single(Directory.GetFiles(_folder))));
            Assert.Equal(0u, _channel.MessageCount(_queue));
        }
    }
}
