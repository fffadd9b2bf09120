/*
 * Result payload holding FechaEvaluada as a DateTime value.
 */
using System;

namespace Peltafen.Compliance.LdiModule.Api
{
    public class GetFechaNovedadResultado
    {
        public DateTime FechaEvaluada { get; set; }
    }
}
