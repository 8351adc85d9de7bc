using System;
using UnityEngine;

public class VipTimeoutSubMenu : SubMenuBase
{
}
