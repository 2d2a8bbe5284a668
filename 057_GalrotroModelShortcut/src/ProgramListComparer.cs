/*
 * Returns the programs in left that have no Equals match in right, keeping left's order, so it
 * yields a one-way difference between two lists.
 */
using System.Collections.Generic;
using Galrotro.Core.Contracts;

namespace Galrotro.Model.Shortcut
{
    public sealed class ProgramListComparer
    {
        public IEnumerable<IProgram> CompareProgramLists(IEnumerable<IProgram> left, IEnumerable<IProgram> right)
        {
            List<IProgram> result = new List<IProgram>();

            foreach (IProgram leftProgram in left)
            {
                bool found = false;
                foreach (IProgram rightProgram in right)
                {
                    // Duplicates in left are kept, so left {A, B, B} and right {A} give {B, B};
                    // right is enumerated again for each left item.
                    if (leftProgram.Equals(rightProgram))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    result.Add(leftProgram);
                }
            }

            return result;
        }
    }
}
