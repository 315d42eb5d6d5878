/*
 * Declares a disposable service contract with Start, Stop and a State property reporting Started
 * or Stopped.
 */
using Npgsql;
using Newtonsoft.Json;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Xml.XPath;
using ScoresLib.Model;
namespace ScoresLib
{
    public enum ServiceState { Started, Stopped }
    public interface IService : IDisposable
    {
        ServiceState State { get;}
        void Start();
        void Stop();

    }
}
