using System;
using UnityEngine;

public class PeopleController : MonoBehaviour
{
	public enum Direction
	{
	}
}
