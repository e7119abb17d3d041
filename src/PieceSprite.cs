/*
 * Wraps one tk2d sprite definition with its texture size. CalculatePosition passes the
 * definition's uvs and the min/max fields by ref to Puzzle.CalculateUvsPosition. UpdateTotalSize
 * accumulates a running total box in which -1 means not yet set.
 */
using UnityEngine;
public class PieceSprite
{
    #region --------------- unity lifecycle ---------------
    public tk2dSpriteDefinition sd;
    public int textureWidth = -1;
    public int textureHeight = -1;
    public int minX = -1;
    public int maxX = -1;
    public int minY = -1;
    public int maxY = -1;
    public int totalMinX = -1;
    public int totalMaxX = -1;
    public int totalMinY = -1;
    public int totalMaxY = -1;
    public PieceSprite(tk2dSpriteDefinition theSd, int theTextureWidth, int theTextureHeight)
    {
        sd = theSd;
        textureWidth = theTextureWidth;
        textureHeight = theTextureHeight;
    }
    public void CalculatePosition()
    {
        Puzzle.CalculateUvsPosition(ref sd.uvs, ref minX, ref maxX, ref minY, ref maxY, textureWidth, textureHeight);
    }
    public void UpdateTotalSize(int checkMinX, int checkMaxX, int checkMinY, int checkMaxY)
    {
        // Any total still at -1 takes the first value given.
        if (((checkMinX < totalMinX) 
                    || (totalMinX == -1)))
        {
            totalMinX = checkMinX;
        }
        if (((checkMaxX > totalMaxX) 
                    || (totalMaxX == -1)))
        {
            totalMaxX = checkMaxX;
        }
        // On the Y axis the tests are inverted: totalMinY keeps the larger value and totalMaxY the
        // smaller. From unset totals, calls with Y (3,8) then (6,4) end with totalMinY 6 and
        // totalMaxY 4, while X calls (5,10) then (2,12) end at 2..12.
        if (((checkMinY > totalMinY) 
                    || (totalMinY == -1)))
        {
            totalMinY = checkMinY;
        }
        if (((checkMaxY < totalMaxY) 
                    || (totalMaxY == -1)))
        {
            totalMaxY = checkMaxY;
        }
    }
    #endregion
}
