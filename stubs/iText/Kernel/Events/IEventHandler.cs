// Stand-in for iText 7's iText.Kernel.Events.IEventHandler: called by PdfDocument for the events it was registered for.
namespace iText.Kernel.Events
{
    public interface IEventHandler
    {
        void HandleEvent(Event currentEvent);
    }
}
