/*
 * Input for creating or editing a batch control configuration. It covers the availability window,
 * source and batch process types, statement, segment, source selection and alert settings.
 */
using System;
using System.Collections.Generic;
using Peltafen.Compliance.LdiModule.Alerts;

namespace Peltafen.Compliance.LdiModule.Batch
{
    public class BatchControlConfigEditInput
    {
        public long? Id { get; set; }
        /// <summary>
        /// The configuration edited; a new one when not found.
        /// </summary>
        public long ConfigId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsEnabled { get; set; }
        public int ControlKind { get; set; }
        public DateTime AvailableFrom { get; set; }
        public DateTime? AvailableUntil { get; set; }
        public SourceType TipoFuente { get; set; }
        public TipoProcesoBatch TipoProcesoBatch { get; set; }
        public DateTime? FromDate { get; set; }
        public string Statement { get; set; }
        public long SegmentId { get; set; }
        public int ListaIntegridad { get; set; }
        public bool ActiveOnly { get; set; }
        /// <summary>
        /// Starts as an empty list, so it is not null unless a caller assigns null.
        /// </summary>
        public List<BatchControlSourceInput> Sources { get; set; } = new List<BatchControlSourceInput>();
        public bool IsConfigurationComplete { get; set; }
        public SourceKindAlertConfig SourceKindAlertConfiguration { get; set; }
    }
}
