/*
 * Picks random cells of a level's row-major SizeX * SizeY grid, as an index or as a Point,
 * optionally limited to one checkerboard colour. For odd widths index parity already equals the
 * parity of x + y; for even widths the odd-row adjustments make it so.
 */
using GalraLin;
using Microsoft.Xna.Framework;
using System;
using World.Maps;

namespace VisualCore.Random
{
    public class RandomTile : RangedRandom<int>
    {
        bool _isEvenWidth;
        Level _level;
        int _halfUpperBound;

        public RandomTile(Level level) : base(0, level.SizeX * level.SizeY)
        {
            _level = level;
            // Half the cell count bounds the parity draws: for 4x2 cells it is 4, so even draws
            // give 0, 2, 4 or 6.
            _halfUpperBound = UpperBound / 2;

            if (level.SizeX % 2 == 0)
            {
                _isEvenWidth = true;
            }
        }

        public override int GetValue()
        {
            return RandomUtilities.Random.Next(UpperBound);
        }

        public int GetValue(Oddity oddity)
        {
            if (oddity == Oddity.Any)
            {
                return GetValue();
            }
            else if (oddity == Oddity.Odd)
            {
                // Draws an odd index; on odd rows of an even-width level it is shifted back by one,
                // which keeps it in its row.
                int Value = RandomUtilities.Random.Next(_halfUpperBound) * 2 + 1;
                if (_isEvenWidth && (Value / _level.SizeX) % 2 != 0)
                {
                    Value--;
                }
                return Value;
            }
            else
            {
                int Value = RandomUtilities.Random.Next(_halfUpperBound) * 2;
                // Example with SizeX 4: index 4 lies in row 1, becomes 5, which is tile (1, 1),
                // keeping x + y even.
                if (_isEvenWidth && (Value / _level.SizeX) % 2 != 0)
                {
                    Value++;
                }
                return Value;
            }
        }

        public Point GetTile(Oddity oddity)
        {
            int Value = GetValue(oddity);
            return new Point(Value % _level.SizeX, Value / _level.SizeX);
        }

        protected override void EnsureBounds()
        {

        }        
    }
}
