/*
 * The cubes and entities of a database, with serializable parameter classes that copy a cube's or
 * entity's naming fields into a procedure step. Both lookups return null on a miss: GetCube
 * searches the cube list by exact name, and GetEntity looks the index up as a dictionary key. The
 * parameter classes display their extended names.
 */
using System;
using System.Collections.Generic;

namespace BoardSharedStructures
{
    /// <summary>
    /// The cubes and entities of a database.
    /// </summary>
    [Serializable]
    public class DataDictionary
    {
        public List<Cube> Cubes { get; set; } = new List<Cube>();

        public Dictionary<int, Entity> Entities { get; set; } = new Dictionary<int, Entity>();

        public IEnumerable<Entity> Entities_NormalAll => Entities.Values;

        public Cube GetCube(string cubeName)
        {
            // Find returns the first cube whose name matches exactly, so with duplicate names the
            // earliest in the list wins.
            return Cubes.Find(c => c.Name == cubeName);
        }

        public Entity GetEntity(int entityIdx)
        {
            Entity entity;
            // An unknown index yields null rather than throwing; UpdateFilters relies on this to
            // skip entities the dictionary lacks.
            return Entities.TryGetValue(entityIdx, out entity) ? entity : null;
        }
    }

    [Serializable]
    public class Cube
    {
        public string Name { get; set; }

        public string Extended { get; set; }

        public VarianceModeEnum VarianceMode { get; set; }
    }

    [Serializable]
    public class Entity
    {
        public int Idx { get; set; }

        public string Extended { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Element names; the element index is the position in this list, from 1.
        /// </summary>
        public List<string> Elements { get; set; } = new List<string>();
    }

    /// <summary>
    /// Reference to a cube stored in a procedure step.
    /// </summary>
    [Serializable]
    public class CubeParameter
    {
        public CubeParameter()
        {
        }

        /// <summary>
        /// Copies the cube's fields once, so later edits to the cube do not reach the parameter; a
        /// null cube throws.
        /// </summary>
        public CubeParameter(Cube cube)
        {
            CubeName = cube.Name;
            CubeExtended = cube.Extended;
            VarianceMode = cube.VarianceMode;
        }

        public string CubeName { get; set; }

        public string CubeExtended { get; set; }

        public VarianceModeEnum VarianceMode { get; set; }

        public override string ToString()
        {
            return CubeExtended;
        }
    }

    /// <summary>
    /// Reference to an entity stored in a procedure step.
    /// </summary>
    [Serializable]
    public class EntityParameter
    {
        public EntityParameter()
        {
        }

        /// <summary>
        /// Takes the entity's index and extended name at construction, so renaming the entity later
        /// leaves this parameter unchanged.
        /// </summary>
        public EntityParameter(Entity entity)
        {
            EntityIdx = entity.Idx;
            EntityExtended = entity.Extended;
        }

        public int EntityIdx { get; set; }

        public string EntityExtended { get; set; }

        public override string ToString()
        {
            return EntityExtended;
        }
    }
}
