using System;
using UnityEngine;

public class DiscountSubmenu : SubMenuBase
{
}
