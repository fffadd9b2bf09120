/*
 * Base for the results of a source search. It carries the errors, the duration and whether
 * anything was found; when nothing was found, it also carries the searched subject and the source
 * name. NotFoundSubject and Success change this instance and return it, so calls can be chained.
 */
using System;
using Peltafen.Compliance.Errors;

namespace Peltafen.Compliance.LdiModule.SearchEngines
{
    /// <summary>
    /// Common part of the source search results.
    /// </summary>
    public abstract class SourcesSearchResult : ISourcesSearchResult
    {
        public ErrorCollection Errors { get; set; } = new ErrorCollection();

        public TimeSpan Duration { get; set; }

        public bool Found { get; set; }

        public object Subject { get; set; }

        public string SourceName { get; set; }

        public ISourcesSearchResult NotFoundSubject(object subject, string sourceName)
        {
            Found = false;
            Subject = subject;
            SourceName = sourceName;
            return this;
        }

        public ISourcesSearchResult Success()
        {
            Found = true;
            return this;
        }

        /// <summary>
        /// Casts this same instance back to the concrete type; the cast throws if TResult is not
        /// the instance's runtime type.
        /// </summary>
        public TResult Result<TResult>() where TResult : ISourcesSearchResult
        {
            return (TResult)(ISourcesSearchResult)this;
        }
    }
}
