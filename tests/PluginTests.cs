using System.Collections.Generic;
using System.Linq;
using PribeVik;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;
using Xunit;

public class PluginTests
{
    private static string Snapshot()
    {
        return string.Join("|", Host.All().Select(o => o.Identifier.ID + " " + (o is ContourPlate plate ? Host.Text(Host.Points(plate)) : o.GetType().Name)));
    }

    [Fact]
    public void Run_TakesThePicksAndWithoutALicenceLeavesTheModelAsItWas()
    {
        ContourPlate plate = Host.Bent();
        string before = Snapshot();
        PribeVikPlugin plugin = Host.Plugin();

        List<PluginBase.InputDefinition> inputs = Host.Pick(plugin, "5000 0 0\n" + plate.Identifier.ID + "\n");

        Assert.Equal("(5000,0,0)", Host.Text(new[] { (Point)inputs[0].GetInput() }));
        Assert.Equal(plate.Identifier.ID, ((Identifier)inputs[1].GetInput()).ID);
        Assert.True(plugin.Run(inputs));
        Assert.Equal(before, Snapshot());
    }

    [Fact]
    public void DefineInput_WithoutPicksGivesNoInputsAndRunLeavesTheModelAlone()
    {
        Host.Bent();
        string before = Snapshot();
        PribeVikPlugin plugin = Host.Plugin();

        List<PluginBase.InputDefinition> inputs = Host.Pick(plugin, "");

        Assert.Empty(inputs);
        Assert.True(plugin.Run(inputs));
        Assert.Equal(before, Snapshot());
    }
}
