/*
 * Runs a program for a fixed time: Start constructs the subclass, calls Initialize, blocks the
 * calling thread for LifeSpan, then calls Stop. If nothing sets LifeSpan it stays zero, so Stop
 * follows at once.
 */
using System;
using System.Threading;

namespace Foundry.IntegrationGateway.Common
{
    public abstract class Starter
    {
        public TimeSpan LifeSpan { get; set; }

        protected abstract void Initialize(string[] args = null);
        protected abstract void Stop();

        public void ReportConsole(string message) => Console.WriteLine(message);

        public static void Start<T>(string[] args) where T : Starter, new()
        {
            var starter = new T();
            starter.Initialize(args);
            Thread.Sleep(starter.LifeSpan);
            starter.Stop();
        }
    }
}
