/*
 * View model exposing one nullable Guid token, null until set.
 */
using System;

namespace Oblano.Collector.Client.Models
{
    class AddSubscriptionWndModel : Views.ViewModelBase
    {
        public Guid? Token { get; set; }
    }
}
