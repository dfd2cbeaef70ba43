using System.Windows.Forms;
using DRASAREN.Interop;
using Xunit;

public class OPCServerTests
{
    [Fact]
    public void MembersThrowBeforeTheControlIsCreated()
    {
        OPCServer server = new OPCServer();
        Assert.Throws<AxHost.InvalidActiveXStateException>(() => server.GetOPCServers());
    }
}
