using System;
using UnityEngine;

public class CivilianController : MonoBehaviour
{
	public enum CivilianType
	{
	}
}
