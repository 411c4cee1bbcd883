/*
 * A theme node's ID, caption and tasks; Task gives the first task, or null when the list is empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Campus.Learning.Practic
{
    public class PracticTheme
    {
        public string NodeID { get; set; }
        public string Name { get; set; }
        public List<PracticTask> Tasks { get; set; }

        public PracticTask Task => Tasks.FirstOrDefault();
    }
}
