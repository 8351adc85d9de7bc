using System;
using UnityEngine;

public class Sprite3dAnimated : MonoBehaviour
{
	public enum AnimationPrefixPart
	{
	}

	public enum AnimationLevelPart
	{
	}
}
