using System;
using UnityEngine;

public class TrainSubMenu : SubMenuBase
{
}
