using System;
using System.Collections.Generic;

namespace SpriteSheetRuntime
{
    /// <summary>
    /// Stores a bunch of SpriteSheets. To store multiple sheets in a collection
    /// </summary>
    public class SpriteSheetCollection
    {
        // This class is important for storing multiple sheets, mapping them to a game entity, and
        // referencing them when we want to get a particular Anim.
        // It does this by defining an index value for each sheet that can be used as an identifier.
        // This value can also be stored in an AnimSpec to reference a particular Anim within a sheet.

        // To allow for a chance to reorganize the underlying dictionary's key values and remove
        // unused entries, the add methods don't allow specifying the index

        // Adds a sheet to the first unused index
        public int Add(SpriteSheet sheet)
        {
            // Slots start at 1, so a sheet added here never lands on 0. The loop stops at the
            // first gap, so after slots 1 and 3 are filled the next sheet gets 2.
            for (int index = 1; ; index++)
            {
                if (!sheets.ContainsKey(index))
                {
                    Add(index, sheet);
                    return index;
                }
            }
        }

        // Adds a sheet to a specific index
        public void Add(int index, SpriteSheet sheet)
        {
            // A taken slot throws rather than overwriting, so a stored AnimRef never silently
            // starts pointing at a different sheet.
            if (sheets.ContainsKey(index))
            {
                throw new Exception("Can't add over existing sheet. Use AddAndReplace to do this.");
            }
            sheets.Add(index, sheet);
        }

        // Adds (or overwrite) a sheet with a specific index
        public void AddAndReplace(int index, SpriteSheet sheet)
        {
            // An existing slot is overwritten in place, so every AnimRef holding this slot now
            // resolves against the new sheet.
            if (sheets.ContainsKey(index))
            {
                sheets[index] = sheet;
            }
            else
            {
                sheets.Add(index, sheet);
            }
        }

        // Clears all sheets in this collection
        public void Clear()
        {
            // After clearing, Add(sheet) starts again from slot 1, so AnimRefs kept from before
            // point at whatever sheets are added next.
            sheets.Clear();
        }

        // Gets a sheet by its index
        public SpriteSheet Get(int index)
        {
            if (!sheets.TryGetValue(index, out SpriteSheet? sheet))
            {
                throw new Exception("Spritesheet not found: " + index);
            }
            if (sheet == null)
            {
                throw new Exception("Spritesheet not found: " + index);
            }
            return sheet;
        }

        // Gets an anim from a sheet by its name. Ugly.
        public Anim Get(string sheetName, string animName)
        {
            // Dictionary order is not defined, so when two sheets share a name, which one is
            // searched is not fixed.
            foreach (var item in sheets)
            {
                if (item.Value.Name == sheetName)
                {
                    return item.Value.GetAnim(animName);
                }
            }
            // An unknown sheet name returns null here, while the index overloads throw.
            return null;
        }

        // Gets an anim from a sheet by its index
        public Anim Get(AnimRef animRef)
        {
            return Get(animRef.SpriteSheetIndex, animRef.AnimIndex);
        }

        // Gets an anim from a sheet by its index
        public Anim Get(int spriteSheetIndex, int animIndex)
        {
            if (!sheets.TryGetValue(spriteSheetIndex, out SpriteSheet? sheet))
            {
                throw new Exception("Spritesheet not found: " + spriteSheetIndex);
            }
            if (sheet == null)
            {
                throw new Exception("Spritesheet not found: " + spriteSheetIndex);
            }
            // A missing anim throws instead of returning null, so callers of the index lookup get
            // either an Anim or an exception.
            if (sheet.GetAnim(animIndex) == null)
            {
                throw new Exception("Anim not found: " + spriteSheetIndex + " anim" + animIndex);
            }
            return sheet.GetAnim(animIndex);
        }

        // The dictionary that holds the sheets. Up there ^
        readonly Dictionary<int, SpriteSheet> sheets = new();
    }
}
