using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sprite that plays frame animations: entry i of the four lists names one animation (its
/// sprite name prefix, whether it is idle, shooting or inactive, its level and its facing).
/// ResetJson indexes the lists; ChangeDictionaryIndex switches to the animation of a kind, level
/// and facing, and playback runs at playbackFPS frames a second.
/// </summary>
public class Sprite3dAnimated : MonoBehaviour
{
	public enum AnimationPrefixPart
	{
		Idle,
		Shoot,
		Inactive
	}

	public enum AnimationLevelPart
	{
		Level1,
		Level2,
		Level3,
		Level4,
		Level5,
		Level6,
		Level7,
		Level8,
		Level9,
		Level10
	}

	public string[] animationList = new string[0];
	public AnimationPrefixPart[] animationPrefixPartList = new AnimationPrefixPart[0];
	public AnimationLevelPart[] animationLevelPartList = new AnimationLevelPart[0];
	public PeopleController.Direction[] animationDirectionList = new PeopleController.Direction[0];

	public PeopleController.Direction animationDirection;
	public float playbackFPS = 12f;

	private readonly Dictionary<string, int> animationIndexes = new Dictionary<string, int>();
	private int currentIndex;
	private int currentFrame = 1;
	private float frameTime;
	private bool isLooping = true;

	void Update()
	{
		if (playbackFPS <= 0f || (!isLooping && currentFrame > 1))
		{
			return;
		}

		frameTime += Time.deltaTime;
		while (frameTime >= 1f / playbackFPS)
		{
			frameTime -= 1f / playbackFPS;
			currentFrame++;
		}
	}

	private static string Key(AnimationPrefixPart prefix, AnimationLevelPart level, PeopleController.Direction direction)
	{
		return prefix + "/" + level + "/" + direction;
	}

	/// <summary>
	/// Indexes the four lists anew after they were changed, and restarts playback at a frame.
	/// </summary>
	public void ResetJson(int startFrame)
	{
		animationIndexes.Clear();
		for (int i = 0; i < animationList.Length; i++)
		{
			animationIndexes[Key(animationPrefixPartList[i], animationLevelPartList[i], animationDirectionList[i])] = i;
		}
		currentIndex = Mathf.Clamp(currentIndex, 0, Math.Max(animationList.Length - 1, 0));
		currentFrame = startFrame;
		frameTime = 0f;
	}

	/// <summary>
	/// Plays the animation of that kind, level and facing from its first frame; when the lists
	/// hold none, the entry at fallbackIndex.
	/// </summary>
	public void ChangeDictionaryIndex(AnimationPrefixPart prefix, AnimationLevelPart level, PeopleController.Direction direction, float fps, bool loop, int fallbackIndex)
	{
		int index;
		if (!animationIndexes.TryGetValue(Key(prefix, level, direction), out index))
		{
			index = fallbackIndex;
		}

		currentIndex = index;
		animationDirection = direction;
		playbackFPS = fps;
		isLooping = loop;
		currentFrame = 1;
		frameTime = 0f;
	}
}
