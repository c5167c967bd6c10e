using Fungus;
using UnityEngine;
using UnityEngine.UI;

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

    /// <summary>
    /// The caption panel that describes what the player looks at.
    /// </summary>
    public static DryInspect Inspect(Transform canvas)
    {
        DryInspect inspect = Build.Make<DryInspect>("Inspect", canvas);
        Text caption = Build.Child("Caption", inspect.transform).AddComponent<Text>();
        Host.Set(inspect, "writer", caption.gameObject.AddComponent<Writer>());
        return inspect;
    }
}
