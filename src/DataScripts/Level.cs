using System;
using System.Collections.Generic;

namespace DataScripts
{
    /// <summary>
    /// A level: the ids of its obstacle stages, in order between the start and the final stage.
    /// </summary>
    [Serializable]
    public class Level
    {
        public int levelId;
        public List<int> obstacleIds;
        public LevelType levelType;
    }
}
