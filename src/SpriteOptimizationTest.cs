/*
 * Measures the cost of three-way enum comparisons. Start fills three parallel 80-entry arrays: the
 * first 79 entries match the tested combination, and the last entry differs in all three arrays.
 * Each FixedUpdate runs the check over all 80 entries 1000 times, which is 80,000 comparisons per
 * step. The empty body means only the comparison work is exercised.
 */
using UnityEngine;

public class SpriteOptimizationTest : MonoBehaviour
{
    private string[] testStrings;
    private Sprite3dAnimated.AnimationPrefixPart[] animationPrefixParts;
    private Sprite3dAnimated.AnimationLevelPart[] animationLevelParts;
    private PeopleController.Direction[] animationDirections;

    // Use this for initialization
    void Start()
    {
        testStrings = new string[80];
        for (int i = 0; i < testStrings.Length; i++)
        {
            testStrings[i] = "ABCDEFabcdefg_level1_123_N_" + i;
        }

        animationPrefixParts = new Sprite3dAnimated.AnimationPrefixPart[80];
        for (int i = 0; i < animationPrefixParts.Length - 1; i++)
        {
            animationPrefixParts[i] = Sprite3dAnimated.AnimationPrefixPart.Idle;
        }
        // The loop stops at Length - 1, so slot 79, the last one, is set on its own to a
        // non-matching value.
        animationPrefixParts[79] = Sprite3dAnimated.AnimationPrefixPart.Shoot;

        animationLevelParts = new Sprite3dAnimated.AnimationLevelPart[80];
        for (int i = 0; i < animationLevelParts.Length - 1; i++)
        {
            animationLevelParts[i] = Sprite3dAnimated.AnimationLevelPart.Level5;
        }
        animationLevelParts[79] = Sprite3dAnimated.AnimationLevelPart.Level1;

        animationDirections = new PeopleController.Direction[80];
        for (int i = 0; i < animationDirections.Length - 1; i++)
        {
            animationDirections[i] = PeopleController.Direction.ENE;
        }
        animationDirections[79] = PeopleController.Direction.N;
    }

    void FixedUpdate()
    {
        for (int j = 0; j < 1000; j++)
        {
            for (int i = 0; i < animationPrefixParts.Length; i++)
            {
                // && short-circuits, so for entry 79 the first test already fails and the other
                // two are never evaluated.
                if (animationPrefixParts[i] == Sprite3dAnimated.AnimationPrefixPart.Idle &&
                    animationLevelParts[i] == Sprite3dAnimated.AnimationLevelPart.Level5 &&
                    animationDirections[i] == PeopleController.Direction.ENE)
                {
                }
            }
        }
    }
}
