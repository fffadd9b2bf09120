using System.Threading.Tasks;

namespace Peltafen.Compliance.LdiModule.Settings
{
    /// <summary>
    /// A lookup of the settings of one host, run when executed.
    /// </summary>
    public abstract class ElasticSeachSettingsQuery
    {
        public abstract Task<ElasticSeachSettings> ExecuteAsync();
    }
}
