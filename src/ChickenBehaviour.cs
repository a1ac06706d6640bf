/*
 * Moves a chicken forward every frame at its asset speed times a shared static modifier. It
 * removes the chicken when its hit points reach zero, scoring 2 for runners and 1 otherwise. It
 * also removes the chicken when it enters a FreedomLine trigger, which costs a life. Both removals
 * update RoundManager's static counters.
 */
using UnityEngine;

public class ChickenBehaviour : MonoBehaviour
{
    /// <summary>
    /// Shared by every chicken; RoundManager changes it and Display shows it.
    /// </summary>
    public static float moveSpeedModifier;

    [SerializeField] private Chicken chicken;
    [SerializeField] private GameObject explosionPrefab;
    [SerializeField] private bool isRunner;

    private Animator animator;
    private float hitPoints;

    private void Awake()
    {
        hitPoints = chicken.hitPoints;
        animator = GetComponent<Animator>();
    }

    private void Start()
    {
        // Zero or below, the default before options are set, becomes 1 so chickens do not stand
        // still.
        if (moveSpeedModifier <= 0)
            moveSpeedModifier = 1f;

        // Speeds above 2 run and speeds above 0 walk; otherwise neither animation flag is set.
        if (chicken.moveSpeed > 2)
        {
            animator.SetBool("Run", true);
        }
        else if (chicken.moveSpeed > 0)
        {
            animator.SetBool("Walk", true);
        }
    }

    private void Update()
    {
        Move();
        LifeCheck();
    }

    private void Move()
    {
        transform.position += transform.forward * chicken.moveSpeed * moveSpeedModifier * Time.deltaTime;
    }

    private void LifeCheck()
    {
        if (hitPoints <= 0)
        {
            RoundManager.chickensAlive--;

            if (isRunner)
            {
                RoundManager.score += 2;
            }
            else
            {
                RoundManager.score++;
            }

            Destroy(Instantiate(explosionPrefab, transform.position, Quaternion.identity), 5);
            Destroy(gameObject);
        }
    }

    public void TakeDamage(float damage)
    {
        hitPoints -= damage;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("FreedomLine"))
        {
            RoundManager.chickensAlive--;
            RoundManager.lifes--;
            Destroy(gameObject);
        }
    }
}
