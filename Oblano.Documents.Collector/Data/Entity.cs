using System;
using Oblano.Shared.Data;

namespace Oblano.Documents.Collector.Data
{
    /// <summary>
    /// Base of every kept entity: its id is given by the creator (the cloud's id where there is one).
    /// </summary>
    public abstract class Entity : IEntity
    {
        public Guid Id { get; set; }
    }
}
