/*
 * Handler signature for stopwatch events: the sender and its event arguments.
 */
namespace Peltafen.Compliance.Diagnostics
{
    public delegate void StopwatchEventHandler(object sender, StopwatchEventArgs e);
}
