using UnityEngine;


/***
 * This class defines the MarbleHole object. 
 * 
 * This object contains 8 pointers for having 2 visible and 2 hidden nodes on every direction. 
 * 
 * It also contains some value for indentifing its state; isUsed - the marble ball is it, id - when Marble table created, it's been deined;
 * 
 * and a containing marble ball in it. 
 * */
public class MarbleHole : MonoBehaviour
{
    

    public MarbleHole left_1;
    public MarbleHole left_2;
    public MarbleHole right_1;
    public MarbleHole right_2;
    public MarbleHole up_1;
    public MarbleHole up_2;
    public MarbleHole down_1;
    public MarbleHole down_2;
    public MarbleBall marbleBall;
    /// <summary>
    /// Non-zero means the hole holds a ball; the ball clears it to 0 when lifted.
    /// </summary>
    public int isUsed;
    public int id;
	
}
