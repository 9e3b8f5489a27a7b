/*
 * Identifies a tile by lane, number and name, fixed at construction, with surface, swath and
 * section settable later.
 */
using System;

namespace InterOp.Model
{
    public class Tile
    {
        public Tile(int lane, int number, string name)
        {
            Lane = lane;
            Number = number;
            Name = name;
        }
        public int Lane { get; private set; }
        public String Name { get; private set; }
        public int Number { get; private set; }
        /// <summary>
        /// A plain int that defaults to 0 until set.
        /// </summary>
        public int Surface { get; set; }
        public int Swath { get; set; }
        public int Section { get; set; }
    }
}
