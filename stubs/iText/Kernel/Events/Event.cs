// Stand-in for iText 7's iText.Kernel.Events.Event: the base of the events a PdfDocument raises.
namespace iText.Kernel.Events
{
    public abstract class Event
    {
    }
}
