/*
 * Equips guns from a loadout as children of weaponParent and eases the equipped model toward its
 * aim-down-sights point every frame. On Space, once the cooldown has elapsed, it fires a ray from
 * the camera. Hits on Chicken-tagged colliders deal the gun's damage. Each shot pushes the model
 * back with recoil and kickback, and Update eases its local position back to rest.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    [SerializeField] private Transform weaponParent;
    [SerializeField] private Gun[] loadout;
    [SerializeField] private GameObject bulletHolePrefab;
    [SerializeField] private LayerMask canBeShot;
    [SerializeField] private bool aimAssistance;
    [SerializeField] private float autoAimSpeed;

    private int currentIndex;
    private float currentCooldown;
    private GameObject currentEquipment;

    public static bool freeAiming;

    private void Start()
    {
        Equip(0);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1)) 
        {
            Equip(0);
        } else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            Equip(1);
        }

        if (currentEquipment != null)
        {
            Aim(true);
            // GetKeyDown fires once per press, so holding Space does not repeat shots.
            if (Input.GetKeyDown(KeyCode.Space) && currentCooldown <= 0) 
            {
                Shoot();
            }

            // Each frame moves the model deltaTime*4 of the way back to rest, about 7% at 60
            // frames per second, which undoes the kickback.
            currentEquipment.transform.localPosition = Vector3.Lerp(currentEquipment.transform.localPosition, Vector3.zero, Time.deltaTime * 4f);
        }

        // The cooldown uses scaled time, so it stops while the game is paused.
        if (currentCooldown > 0) 
        {
            currentCooldown -= Time.deltaTime; 
        }
    }

    private void Equip(int index)
    {
        if (currentEquipment != null) Destroy(currentEquipment);

        currentIndex = index;

        GameObject weapon = Instantiate(loadout[index].prefab, weaponParent.position, weaponParent.rotation, weaponParent);
        weapon.transform.localPosition = Vector3.zero;
        weapon.transform.localEulerAngles = Vector3.zero;

        currentEquipment = weapon;
    }

    private void Aim(bool isAiming) 
    {
        // The gun prefab needs children named Anchor, States/ADS and States/Hip.
        Transform anchor = currentEquipment.transform.Find("Anchor");
        Transform ADS = currentEquipment.transform.Find("States/ADS");
        Transform hip = currentEquipment.transform.Find("States/Hip");

        if (isAiming)
        { 
            anchor.position = Vector3.Lerp(anchor.position, ADS.position, Time.deltaTime * loadout[currentIndex].aimSpeed); 
        }
        else
        {
            anchor.position = Vector3.Lerp(anchor.position, hip.position, Time.deltaTime * loadout[currentIndex].aimSpeed);
            freeAiming = false;
        }
    }

    private void Shoot()
    {
        // The ray starts at this object's Cameras/Normal Camera child, runs along its forward
        // direction for up to 1000 units, and hits only canBeShot layers.
        Transform spawn = transform.Find("Cameras/Normal Camera");

        Vector3 target = spawn.position + spawn.forward * 1000f;

        RaycastHit hit;
        if (Physics.Raycast(spawn.position, target - spawn.position, out hit, 1000f, canBeShot)) 
        {
            if (hit.collider.CompareTag("Chicken")) 
            {
                hit.collider.GetComponent<ChickenBehaviour>().TakeDamage(loadout[currentIndex].damage);
            }
        }

        currentEquipment.transform.Rotate(-loadout[currentIndex].recoil, 0, 0);
        currentEquipment.transform.position -= transform.forward * loadout[currentIndex].kickBack;

        // fireRate acts as seconds between shots; for example, 0.5 allows at most two shots per
        // second.
        currentCooldown = loadout[currentIndex].fireRate;
    }
}
