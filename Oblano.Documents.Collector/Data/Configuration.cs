using System;

namespace Oblano.Documents.Collector.Data
{
    /// <summary>
    /// One config option of a front entity (Ref), as the client sets it.
    /// </summary>
    public class EntityConfigOption : Entity
    {
        public Guid Ref { get; set; }
        public int Option { get; set; }
        public string Source { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// When the cafe session opens and closes by itself, and as whom.
    /// </summary>
    public class SessionConfig : Entity
    {
        public bool AutoOpen { get; set; }
        public bool AutoClose { get; set; }
        public short OpenHour { get; set; }
        public short OpenMinutes { get; set; }
        public short CloseHour { get; set; }
        public short CloseMinutes { get; set; }
        public Guid Member { get; set; }
    }

    /// <summary>
    /// The export tick of a front catalog group or product.
    /// </summary>
    public class CatalogItem : Entity
    {
        public bool Group { get; set; }
        public bool Exportable { get; set; }
    }
}
