/*
 * Scales the boss intro to the selected difficulty's scrollMultiplier, then SwitchToBossControl
 * disables the intro animator and enables the boss animator, enemies and colliders.
 */
using UnityEngine;

public class BossActivation : MonoBehaviour
{
    public Animator _DisableAnimator;
    public Animator _EnableAnimator;

    public IDT_FxSequencer  _Sequence;
    public Enemy[] _EnemiesToEnable;
    public Collider[] _CollidersToEnable;

    private void Start()
    {
        var difficulty = TSingleton<GlobalGameData>.singleton.GetDifficultyLevel(GameSettings.SelectedDifficulty);

        _DisableAnimator.speed = difficulty.scrollMultiplier;

        foreach (var action in _Sequence._Actions)
        {
            // Example: multiplier 2 makes an action timed at 4 s fire at 2 s, matching the doubled
            // animator speed.
            action._Time /= difficulty.scrollMultiplier;
        }
    }

    void SwitchToBossControl()
    {
        _DisableAnimator.enabled = false;

        if (_EnableAnimator)
            _EnableAnimator.enabled = true;

        foreach (var enemy in _EnemiesToEnable) 
            enemy.enabled = true;

        foreach (var col in _CollidersToEnable) 
        {
            col.enabled = true;
        }
    }
}
