using System;
using UnityEngine;

public class AttackDefenceLogSubMenu : SubMenuBase
{
}
