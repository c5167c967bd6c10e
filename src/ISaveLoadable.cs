/// <summary>
/// A scene object with its own state in save games, found by DryData among all objects; its id
/// must be unique.
/// </summary>
public interface ISaveLoadable
{
    string GetID();
    void Save(out DataBag data);
    void Load(DataBag data);
}
