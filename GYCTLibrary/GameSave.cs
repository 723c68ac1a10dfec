namespace TheDeepCave2
{
    /// <summary>
    /// A start point built into the content: the level asset and the start tile in it.
    /// </summary>
    public class GameSave
    {
        public string Level;
        public int StartPosX;
        public int StartPosY;
    }

    /// <summary>
    /// The progress that Save Game writes to the save device with XmlSerializer.
    /// </summary>
    public class GameSaveSimple
    {
        public string Name;
        public int Id;
        public int StartPosX;
        public int StartPosY;
        public string Level;
        public int DeathCount;
    }
}
