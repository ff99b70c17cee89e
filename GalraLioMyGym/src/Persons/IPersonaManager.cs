using System.Collections.Generic;
using System.Linq;

namespace GalraLio.MyGym.Persons
{
    /// <summary>
    /// Keeps the named characters that are not gym visitors (careerists), so other systems can
    /// list them by kind.
    /// </summary>
    public interface IPersonaManager
    {
        IEnumerable<T> GetAll<T>();
    }

    public class PersonaManager : IPersonaManager
    {
        private readonly List<object> personas = new List<object>();

        public void Register(object persona)
        {
            if (!personas.Contains(persona))
            {
                personas.Add(persona);
            }
        }

        public IEnumerable<T> GetAll<T>()
        {
            return personas.OfType<T>().ToList();
        }
    }

    /// <summary>
    /// The character a persona stands for, shown to the player by name.
    /// </summary>
    public class Persona
    {
        public string Name { get; set; }
    }
}
