using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GalveTec
{
    /// <summary>
    /// Class that handles the terrain 
    /// </summary>
    public class Terrain
    {
        public int levels;               // How many LOD levels

        public int numberOfCellsX;      // How many cells on the x-direction
        public int numberOfCellsY;      // How many cells on the y-direction

        public int cellWidth;           // The width of one cell
        public int quadDistance;        // The distance between terrain points

        public TerrainCell[][] terrainCells;  // Array with terrain cells 




        /// <summary>
        /// Default constructor
        /// </summary>
        public Terrain()
        {
        }


        /// <summary>
        /// Initializes the terrain 
        /// </summary>
        public void Init()
        {
            // The rows are indexed by Y, so a cell is addressed as terrainCells[y][x]. The cells
            // stay null until they are assigned, and they must be filled before CalculateLODValues
            // or Draw are called.
            terrainCells = new TerrainCell[numberOfCellsY][];
            for (int r = 0; r < numberOfCellsY; r++)
            {
                terrainCells[r] = new TerrainCell[numberOfCellsX];
            }
        }


        /// <summary>
        /// Receives a MapGridLine; no data is extracted from it
        /// </summary>
        public void SetData( GraphicsDevice device, ref MapGridLine mgl )
        {
        }


        /// <summary>
        /// This function calculates which LODlevel that should be used
        /// </summary>
        public void CalculateLODValues(ref CameraObject cam)
        {
            for (int r = 0; r < numberOfCellsY; r++)
            {
                for (int i = 0; i < numberOfCellsX; i++)
                {
                    // Every cell is updated every call. Each level change is also pushed to the
                    // neighbouring cells through SetCellLevel.
                    this.SetCellLevel(i, r, terrainCells[r][i].CalcVisibilityLevel(ref cam));
                }
            }
        }


        /// <summary>
        /// This function returns the height value at a specific x and y coordinate
        /// (x and y are in world coordinates)
        /// This is not implemented optimal, but it works fine for one-time lookups
        /// 
        /// If this function is to be called a lot of times each frame, then another
        /// and probably better implementation is recommended... 
        /// </summary>
        public float GetHeight(float x, float y)
        {
            // Only the open range 0 < x < 8192 and -8192 < y < 0 is accepted. This covers a 16 x
            // 16 grid of 512-unit cells. Points outside it, including the edges, return height 0.
            if ( x > 0 && x < 8192 && y < 0 && y > -8192 )
            {
                //Changing y
                y += 8192;

                //Calculations to know in which cell in the array this coordinate is and which
                //coordinate in that cell
                float remainderX = x % 512;
                float remainderY = y % 512;

                // For example, x = 1300 gives remainderX = 276 and indexX = (1300 - 276) / 512 =
                // 2.
                int indexX = Convert.ToInt32( ( x - remainderX ) / 512 );
                int indexY = Convert.ToInt32( ( ( y - remainderY ) / 512 ) );

                // The limit of 15 assumes a 16 x 16 grid, no matter what numberOfCellsX and
                // numberOfCellsY hold.
                if ( indexX >= 0 && indexX <= 15 && indexY >= 0 && indexY <= 15 )
                {
                    return terrainCells[indexY][indexX].GetHeight( remainderX, remainderY );
                }
                else
                {
                    return 0;
                }

            }

            return 0;
        }

        public Vector3 GetNormal(float x, float y)
        {
            //Changing y
            y += 8192;

            //Calculations to know in which cell in the array this coordinate is and which
            //coordinate in that cell
            float remainderX = x % 512;
            float remainderY = y % 512;

            int indexX = Convert.ToInt32((x - remainderX) / 512);
            int indexY = Convert.ToInt32(((y - remainderY) / 512));

            // A point just west or south of the grid has a negative remainder and index 0.
            if (indexX >= 0 && indexX <= 15 && indexY >= 0 && indexY <= 15 && remainderX >= 0 && remainderY >= 0)
            {
                return terrainCells[indexY][indexX].GetNormal(remainderX, remainderY);
            }
            else
            {
                //Return UnitY if the position is outside the cells array
                return Vector3.UnitY;
            }
        }

        /// <summary>
        /// This function is used to set new strides on the terrain cells
        /// </summary>
        private void SetCellLevel(int x, int y, int newLevel)
        {
            // Neighbour sides are numbered 0 = north, 1 = east, 2 = south, 3 = west. Each
            // neighbour is told this cell's new level on the side that faces it.
            terrainCells[y][x].SwitchLevel(newLevel);

            // Update neighbours stride:
            if (y > 0)
                // Update cell to north:
                terrainCells[y - 1][x].SetNeighbourLevel(2, newLevel);
            else
                // Update this cell:
                terrainCells[y][x].SetNeighbourLevel(0, newLevel);


            if (x < (numberOfCellsX - 1))
                // Update cell to east:
                terrainCells[y][x + 1].SetNeighbourLevel(3, newLevel);
            else
                terrainCells[y][x].SetNeighbourLevel(1, newLevel);


            if (y < (numberOfCellsY - 1))
                // Update cell to south
                terrainCells[y + 1][x].SetNeighbourLevel(0, newLevel);
            else
                terrainCells[y][x].SetNeighbourLevel(2, newLevel);


            if (x > 0)
                // Update cell to west
                terrainCells[y][x - 1].SetNeighbourLevel(1, newLevel);
            else
                terrainCells[y][x].SetNeighbourLevel(3, newLevel);
        }


        /// <summary>
        /// This function draws the terrain
        /// </summary>
        public void Draw(GraphicsDevice device, ref Effect effect, bool debug)
        {
            for (int r = 0; r < numberOfCellsY; r++)
            {
                for (int i = 0; i < numberOfCellsX; i++)
                {
                    // A cell is drawn only when it is both in range and in sight. Both flags come
                    // from the cell itself.
                    if (terrainCells[r][i].cellInRange && terrainCells[r][i].cellInSight)
                    {
                        //Debug colouring of cells
                        if (debug)
                        {
                            switch (terrainCells[r][i].currentLevel)
                            {
                                case 0:
                                    effect.Parameters["MaterialColor"].SetValue(new Vector3(0.1f, 0.8f, 0.1f));
                                    break;
                                case 1:
                                    effect.Parameters["MaterialColor"].SetValue(new Vector3(0.8f, 0.8f, 0.1f));
                                    break;
                                default:
                                    effect.Parameters["MaterialColor"].SetValue(new Vector3(0.8f, 0.1f, 0.1f));
                                    break;
                            }
                        }
                        // Temporary solution to the texture bleeding problem:
                        if(terrainCells[r][i].currentLevel == 0)
                        {
                            effect.Parameters["useTerrainTexture"].SetValue(true);
                        }
                        else
                        {
                            effect.Parameters["useTerrainTexture"].SetValue(false);
                        }
                        // Parameter changes made during a pass take effect only after
                        // CommitChanges, so it must come before the cell is drawn.
                        effect.CommitChanges();

                        // Draw cell:
                        terrainCells[r][i].Draw(device);
                    }
                }
            }
        }
    }

}
