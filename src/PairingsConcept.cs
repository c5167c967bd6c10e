/*
 * Holds one concept's serialized description for the localization interface. Its key joins a
 * prefix with the GameObject name, so renaming the object changes the key.
 */
using UnityEngine;
using Fungus;

public class PairingsConcept : MonoBehaviour, ILocalizable
{
    [SerializeField]
    private string description;

    public string Description
    {
        get
        {
            return description;
        }
    }

    public string GetDescription()
    {
        return string.Empty;
    }

    public string GetStandardText()
    {
        return description;
    }

    public string GetStringId()
    {
        return "PAiRING.CONCEPT." + name;
    }

    public void SetStandardText(string standardText)
    {
        description = standardText;
    }
}
