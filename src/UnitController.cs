/*
 * Plays unit animations by setting Animator bool parameters found by hashed names, and reports
 * whether an animation is still running. Start caches the Animator and the hashes. Each action
 * method sets one flag to true, and Idle sets move, attack, defend, attackOnce and bombarde back
 * to false.
 */
using UnityEngine;

public class UnitController : MonoBehaviour
{
    public Animator animator;

    public int idle;
    public int move;
    public int attack;
    public int defend;
    public int die;
    public int block;
    public int attackOnce;
    public int bombarde;

    // Use this for initialization
    void Start()
    {
        // The action methods rely on Start having run, because until then every hash field is 0.
        animator = GetComponent<Animator>();
        move = Animator.StringToHash("Move");
        attack = Animator.StringToHash("Attack");
        defend = Animator.StringToHash("Defend");
        die = Animator.StringToHash("Die");
        attackOnce = Animator.StringToHash("AttackOnce");
        bombarde = Animator.StringToHash("Bombarde");
    }

    public void Move()
    {
        animator.SetBool(move, true);
    }
    public void Idle()
    {
        // A zero field means no hash was assigned, so that parameter is skipped.
        if (move != 0)
            animator.SetBool(move, false);
        if (attack != 0)
            animator.SetBool(attack, false);
        if (defend != 0)
            animator.SetBool(defend, false);
        if (attackOnce != 0)
            animator.SetBool(attackOnce, false);
        if (bombarde != 0)
            animator.SetBool(bombarde, false);
    }
    public void Attack()
    {
        animator.SetBool(attack, true);
    }
    public void Defend()
    {
        animator.SetBool(defend, true);
    }
    public void Die()
    {
        animator.SetBool(die, true);
    }
    public void AttackOnce()
    {
        animator.SetBool(attackOnce, true);
    }
    public void Improve()
    {

    }
    public void Bombarde()
    {
        animator.SetBool(bombarde, true);
    }
    /// <summary>
    /// A legacy Animation component on the Animator's object decides the result when present.
    /// Otherwise a disabled Animator counts as not playing. On layer 0, a transition, a looping
    /// state or a normalizedTime below 1 (such as 0.6, 60% through one pass) counts as playing, so
    /// a looping state keeps reporting true.
    /// </summary>
    public bool isPlaying()
    {
        if (animator.GetComponent<Animation>() != null)
        {
            return animator.GetComponent<Animation>().isPlaying;
        }
        if (!animator.isActiveAndEnabled)
            return false;
        AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
        return animator.IsInTransition(0) || info.loop || info.normalizedTime < 1f;
    }
}
