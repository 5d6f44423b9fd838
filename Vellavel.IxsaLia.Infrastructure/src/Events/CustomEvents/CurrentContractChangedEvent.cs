using Vellavel.IxsaLia.Infrastructure.Events.Base;
using Vellavel.IxsaLia.Infrastructure.Models.ContractModels;

namespace Vellavel.IxsaLia.Infrastructure.Events.CustomEvents
{
    /// <summary>
    /// The current contract changed; the payload is the new one.
    /// </summary>
    public class CurrentContractChangedEvent : PubSubEvent<IContent>
    {
    }
}
