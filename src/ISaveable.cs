/// <summary>
/// A plain serializable record that copies the state of a T for a save game (Save) and puts it
/// back into the live objects it names (Load).
/// </summary>
public interface ISaveable<T>
{
    void Save(T data);
    void Load();
}
