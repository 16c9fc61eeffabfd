using Newtonsoft.Json;

namespace Alnetor.Core.DataTransferObjects.Onboarding.AppDictionaries
{
    /// <summary>
    /// Base class for all dictionaries
    /// </summary>
    /// <seealso cref="IAppDictionaryBase" />
    public abstract class AppDictionaryBase : IAppDictionaryBase
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public virtual int Id { get; set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public virtual string Name { get; set; }
    }
}
