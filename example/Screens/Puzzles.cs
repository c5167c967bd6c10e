using UnityEngine;

public static partial class Screens
{
    public static DryStrongbox Strongbox(Transform canvas)
    {
        return Build.Make<DryStrongbox>("Strongbox", canvas);
    }

    public static HackNumbersGrid HackGrid(Transform canvas)
    {
        HackNumbersGrid grid = Build.Make<HackNumbersGrid>("Hack Grid", canvas);
        Host.Set(grid, "buttons", Build.Make<HackNumbersPlusMinus>("Plus Minus", grid.transform));
        Host.Set(grid, "sim", Build.Make<HackNumbersSim>("Sim", grid.transform));
        return grid;
    }

    public static BeAGoodCitizen BeAGoodCitizen(Transform canvas)
    {
        BeAGoodCitizen good = Build.Make<BeAGoodCitizen>("Be A Good Citizen", canvas);
        Host.Set(good, "sim", Build.Make<HackNumbersSim>("Sim", good.transform));
        return good;
    }

    public static RebuildSignal RebuildSignal(Transform canvas)
    {
        RebuildSignal rebuild = Build.Make<RebuildSignal>("Rebuild Signal", canvas);
        Host.Set(rebuild, "sim", Build.Make<HackNumbersSim>("Sim", rebuild.transform));
        return rebuild;
    }

    public static PairingsReconstruction Pairings(Transform canvas)
    {
        return Build.Make<PairingsReconstruction>("Pairings", canvas);
    }
}
