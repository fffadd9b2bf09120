/*
 * A worker request with a custom id and an optional creation time.
 */
using System;

namespace Peltafen.Compliance.LdiModule.Evaluations
{
    public class WorkerRequest
    {
        public string CustomId { get; set; }
        public DateTime? Created { get; set; }
    }
}
