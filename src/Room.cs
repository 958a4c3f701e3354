/*
 * Axis-aligned rectangle of grid cells with overlap tests and nearest and farthest searches
 * measured between room edges. Overlaps is built from the four strict side tests. FindClosest and
 * FindFurthest use IsLeftOf and IsUnder to decide which edges to measure between. Random points
 * and the centre are derived from the same corner, width and height.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class Room{
    public Vector2Int bottomLeft; // bottom left corner of the room in array indices
    public int width;
    public int height;
    public Room(Vector2Int bottomLeft, int width, int height){
        this.bottomLeft = bottomLeft;
        this.width = width;
        this.height = height;
    }
    /// <summary>
    /// Rooms separated by less than one free column or row count as overlapping. Take A at x 0 with
    /// width 5: B at x 6 passes IsRightOf (6 &gt; 5), but B at x 5 fails every side test.
    /// </summary>
    public bool Overlaps(Room that){
        if(this.IsOver(that) || that.IsOver(this)){
            return false;
        }
        if(this.IsUnder(that) || that.IsUnder(this)){
            return false;
        }
        if(this.IsRightOf(that) || that.IsRightOf(this)){
            return false;
        }
        if(this.IsLeftOf(that) || that.IsLeftOf(this)){
            return false;
        }
        return true;
    }
    public bool IsOver(Room that){
        return this.bottomLeft.y > (that.bottomLeft.y + that.height);
    }
    public bool IsUnder(Room that){
        return (this.bottomLeft.y + this.height) < that.bottomLeft.y;
    }
    public bool IsRightOf(Room that){
        return this.bottomLeft.x > (that.bottomLeft.x + that.width);
    }
    public bool IsLeftOf(Room that){
        return (this.bottomLeft.x + this.width) < that.bottomLeft.x;
    }
    /// <summary>
    /// Take this room at (0,0), 4x4, and r at (10,0), 3x3. This is left of r, so the x gap runs
    /// from 4 to 10. It is not under r, so the y gap runs from 0 to 3. The distance is sqrt(36+9),
    /// about 6.7. An empty list returns null.
    /// </summary>
    public Room FindClosest(List<Room> rooms){
        float closest = 1000000;
        Room closestRoom = null;
        foreach(Room r in rooms){
            int startx;
            int endx;
            if(this.IsLeftOf(r)){
                startx = this.bottomLeft.x + this.width;
                endx = r.bottomLeft.x;
            } else {
                // When r is not to the right, this measures from this room's left edge to r's
                // right edge.
                startx = this.bottomLeft.x;
                endx = r.bottomLeft.x + r.width;
            }
            int starty;
            int endy;
            if(this.IsUnder(r)){
                starty = this.bottomLeft.y + this.height;
                endy = r.bottomLeft.y;
            } else {
                starty = this.bottomLeft.y;
                endy = r.bottomLeft.y + r.height;
            }
            float distance = Mathf.Sqrt(Mathf.Pow(startx-endx, 2) + Mathf.Pow(starty-endy, 2));
            if(distance < closest){
                closest = distance;
                closestRoom = r;
            }
        }
        return closestRoom;
    }
    /// <summary>
    /// Uses the same edge measure. max starts at 0, so a room at distance 0 is never chosen, and an
    /// empty list returns null.
    /// </summary>
    public Room FindFurthest(List<Room> rooms){
        float max = 0;
        Room maxRoom = null;
        foreach(Room r in rooms){
            int startx;
            int endx;
            if(this.IsLeftOf(r)){
                startx = this.bottomLeft.x + this.width;
                endx = r.bottomLeft.x;
            } else {
                startx = this.bottomLeft.x;
                endx = r.bottomLeft.x + r.width;
            }
            int starty;
            int endy;
            if(this.IsUnder(r)){
                starty = this.bottomLeft.y + this.height;
                endy = r.bottomLeft.y;
            } else {
                starty = this.bottomLeft.y;
                endy = r.bottomLeft.y + r.height;
            }
            float distance = Mathf.Sqrt(Mathf.Pow(startx-endx, 2) + Mathf.Pow(starty-endy, 2));
            if(distance > max){
                max = distance;
                maxRoom = r;
            }
        }
        return maxRoom;
    }
    public override string ToString() {
        return "Room at (" + this.bottomLeft.x + "," + this.bottomLeft.y + "), width=" + this.width + ", height=" + this.height;
    }
    /// <summary>
    /// UnityEngine.Random.Range with int arguments excludes the maximum, so the point lies from
    /// bottomLeft up to bottomLeft+width-1.
    /// </summary>
    public Vector2Int RandomPointWithin(){
        return new Vector2Int(Random.Range(bottomLeft.x, bottomLeft.x+width), Random.Range(bottomLeft.y, bottomLeft.y+height));
    }
    /// <summary>
    /// Uses integer division, so width 5 puts the centre 2 cells to the right of the corner.
    /// </summary>
    public Vector2Int getCenterCoords(){
        return new Vector2Int(bottomLeft.x + (width/2), bottomLeft.y + (height/2));
    }
}
