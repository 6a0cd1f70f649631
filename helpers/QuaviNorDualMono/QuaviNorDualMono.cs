using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using QuaviNor;

// Dual mono's second writer: publishes a FileWrite2 over IPC remoting at the channel named on the
// command line, so FormDualMono writes the right channel through this process's native writer.
// It runs until the dual-mono mode ends it.
static class QuaviNorDualMono
{
    static void Main(string[] args)
    {
        ChannelServices.RegisterChannel(new IpcServerChannel(args.Length > 0 ? args[0] : "QuaviNorDualMono"), false);
        RemotingConfiguration.RegisterWellKnownServiceType(typeof(FileWrite2), "FileWrite2", WellKnownObjectMode.Singleton);
        Thread.Sleep(Timeout.Infinite);
    }
}
