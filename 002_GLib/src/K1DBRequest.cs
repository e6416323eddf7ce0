using UnityEngine;
using System;

public static class K1DBRequest
{
}
