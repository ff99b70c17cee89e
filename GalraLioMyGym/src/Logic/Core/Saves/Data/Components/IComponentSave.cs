namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    /// <summary>
    /// One part of the save (see SaveModel.Components). Implementations carry a SaveComponent
    /// attribute naming the key they are stored under.
    /// </summary>
    public interface IComponentSave
    {
    }
}
