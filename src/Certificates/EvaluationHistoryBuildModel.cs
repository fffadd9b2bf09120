/*
 * Plain settable data holder like CertificateBuildModel, except that its Evaluations list is not
 * initialised and stays null until a caller sets it.
 */
using System;
using System.Collections.Generic;
using Peltafen.Compliance.LdiModule.Evaluations;

namespace Peltafen.Compliance.LdiModule.Certificates
{
    public class EvaluationHistoryBuildModel
    {
        public string LogoPath { get; set; }
        public DateTime CreatedOnUtc { get; set; }
        public EvaluationHistoryInput Input { get; set; }
        public List<Evaluation> Evaluations { get; set; }
        public WorkerBasicData WorkerBasicData { get; set; }
    }
}
