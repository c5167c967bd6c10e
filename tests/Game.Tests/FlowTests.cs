using Fungus;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class FlowTests : GameTest
{
    [Fact]
    public void WaitInputHoldsItsBlockUntilSubmit()
    {
        Block block = null;
        Host.RegisterScene(0, () =>
        {
            var events = new GameObject("EventSystem");
            events.AddComponent<EventSystem>();
            events.AddComponent<StandaloneInputModule>();
            var chart = new GameObject("Chart");
            chart.AddComponent<Flowchart>();
            block = chart.AddComponent<Block>();
            block.CommandList.Add(chart.AddComponent<WaitInput>());
        });
        Host.LoadScene(0);
        bool ended = false;

        block.GetFlowchart().ExecuteBlock(block, 0, () => ended = true);
        Host.Run(1f);
        Assert.False(ended);

        Host.Press("Submit");
        Host.Frame();
        Host.Frame();
        Assert.True(ended);
    }
}
