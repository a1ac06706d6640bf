/*
 * Asset holding a gun's tuning values and model prefab, which Weapon reads when equipping and
 * shooting.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Gun", menuName = "Gun")]
public class Gun : ScriptableObject
{
    public new string name;
    public float damage;
    public float fireRate;
    public float bloom;
    public float recoil;
    public float kickBack;
    public float aimSpeed;
    public GameObject prefab;
}
