using System;
using UnityEngine;

public class TopListSubMenu : SubMenuBase
{
}
