using System;
using System.Collections.Generic;

namespace EFT_Proj.DAL.Entities
{
    /// <summary>
    /// A trading session window. From and To are times of day with no date part.
    /// </summary>
    public class SessionEft
    {
        /// <summary>
        /// Session value
        /// </summary>
        public int Value { get; set; }
        /// <summary>
        /// Session name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Session start time
        /// </summary>
        public TimeSpan From { get; set; }
        /// <summary>
        /// Session end time
        /// </summary>
        public TimeSpan To { get; set; }
        /// <summary>
        /// Currencies allowed in this session. Nothing here sets it, so it may be null.
        /// </summary>
        public List<string> Currencies { get; set; }
    }
}
