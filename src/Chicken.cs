/*
 * Asset holding a chicken type's movement speed and starting hit points.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Chicken", menuName = "Chicken")]
public class Chicken : ScriptableObject
{
    public float moveSpeed;
    public float hitPoints;
}
