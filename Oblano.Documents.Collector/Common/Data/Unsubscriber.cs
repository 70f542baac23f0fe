/*
 * Removes one consumer from a repository's observer list when disposed; because the list is the
 * repository's own, removal takes effect there, and a second Dispose finds nothing to remove.
 */
using Oblano.Shared.Common.Data;
using System;
using System.Collections.Generic;

namespace Oblano.Documents.Collector.Common.Data
{
    public class Unsubscriber<T> : IDisposable where T : class
    {
        private IList<IConsumer<T>> _consumers;
        private IConsumer<T> _consumer;

        internal Unsubscriber(IList<IConsumer<T>> consumers, IConsumer<T> consumer)
        {
            _consumers = consumers;
            _consumer = consumer;
        }

        public void Dispose()
        {
            if (_consumers.Contains(_consumer))
                _consumers.Remove(_consumer);
        }
    }
}
