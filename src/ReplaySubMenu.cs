using System;
using UnityEngine;

public class ReplaySubMenu : SubMenuBase
{
}
