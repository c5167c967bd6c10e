using UnityEngine;

public static partial class Screens
{
    public static Investigation Investigation(Transform canvas)
    {
        Investigation investigation = Build.Make<Investigation>("Investigation", canvas);
        Build.Fill(Build.Prefab("areaPrefab").AddComponent<InvestigableArea>());
        return investigation;
    }

    public static DialogOptionsMenu DialogOptionsMenu(Transform canvas)
    {
        return Build.Make<DialogOptionsMenu>("Dialog Options", canvas);
    }

    public static CityMap CityMap(Transform canvas)
    {
        return Build.Make<CityMap>("City Map", canvas);
    }
}
