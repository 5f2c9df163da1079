/*
 * Opens a RabbitMQ connection and channel when constructed and keeps them until Dispose closes the
 * channel and then the connection. ReadFrom declares the queue as durable and registers a consumer
 * with manual acknowledgement. Each delivered body is passed to the handler, and the delivery is
 * settled inside the Received callback.
 */
using Newtonsoft.Json;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using System;

namespace Foundry.IntegrationGateway.Common.ClientApi
{
    public class MqReader : IDisposable
    {
        private readonly IConnection _connection;
        private readonly IModel _channel;

        public string ReadFromQueueName { get; }

        public MqReader(string endPoint, string queueName)
        {
            _connection = new ConnectionFactory { Uri = new Uri(endPoint) }.CreateConnection();
            _channel = _connection.CreateModel();
            ReadFromQueueName = queueName;
        }

        /// <summary>
        /// Acknowledges a message when the handler returns OK; rejects it without requeue when the handler throws.
        /// </summary>
        public void ReadFrom(Func<byte[], AknowledgeStatus> handler)
        {
            _channel.QueueDeclare(ReadFromQueueName, durable: true, exclusive: false, autoDelete: false);
            var consumer = new EventingBasicConsumer(_channel);
            consumer.Received += (sender, message) =>
            {
                try
                {
                    if (handler(message.Body.ToArray()) == AknowledgeStatus.OK)
                    {
                        _channel.BasicAck(message.DeliveryTag, false);
                        return;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine($"Message from [{ReadFromQueueName}] rejected: {e.Message}");
                }
                // Reached when the handler throws or returns anything but OK; because requeue is
                // false, the broker does not put the message back on this queue.
                _channel.BasicReject(message.DeliveryTag, false);
            };
            // With autoAck false the broker keeps each message until the ack or reject above; this
            // call returns at once and deliveries then arrive through the Received event.
            _channel.BasicConsume(ReadFromQueueName, false, consumer);
        }

        public void WriteTags(CommonPayloadTransaction tags) => Console.WriteLine(JsonConvert.SerializeObject(tags));

        public void Dispose()
        {
            _channel.Close();
            _connection.Close();
        }
    }
}
