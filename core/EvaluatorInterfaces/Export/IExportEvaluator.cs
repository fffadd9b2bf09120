using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Peltafen.Compliance.Storage;

namespace Peltafen.Compliance.EvaluatorInterfaces.Export
{
    /// <summary>
    /// Writes data models to a file format, configured fluently and then evaluated.
    /// </summary>
    public interface IExportEvaluator
    {
        IExportEvaluator BuildConfigForInntancing(IEnumerable<object> configs);

        IExportEvaluator ConfigureAwait(bool continueOnCapturedContext);

        IExportEvaluator BuildContentGenerator(object models);

        IExportEvaluator RaiseEventsProgress(Duration duration);

        Task Evaluate();

        /// <summary>
        /// The written file.
        /// </summary>
        Task<BinaryObject> to_binary_stream { get; }

        string[] formats_allowed { get; }

        string[] media_types { get; }

        /// <summary>
        /// Progress reporting: the callback gets the items done, the item and the total, every
        /// step items.
        /// </summary>
        public class Duration
        {
            public Duration(int step, Func<int, object, int, Task> callback)
            {
                Step = step;
                Callback = callback;
            }

            public int Step { get; }

            public Func<int, object, int, Task> Callback { get; }
        }
    }
}
