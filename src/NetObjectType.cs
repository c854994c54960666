/*
 * Assigns integer codes to networked object kinds and maps three of them to prefab names.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;


// 定义机器人类型
public class NetObjectType
{
    public const int Infantary = 1;

    public const int Bullet = 2;

    public const int ResvcEnergyRune = 3;

    public const int ResvcSupply = 4;

    public const int ResvcBaseStation = 5;

    public const int ResvcElevator = 6;

    public const int ResvcAirport = 7;

    public const int Aerial = 8;

    /// <summary>
    /// Only codes 1, 2 and 8 have entries; indexing with any other code throws
    /// KeyNotFoundException.
    /// </summary>
    public static Dictionary<int, string> prefabPath = new Dictionary<int, string>
    {
        { Infantary, "StandardRBT_2" },
        { Bullet, "prefabBullet" },
        { Aerial, "AerialRobot" },
    };
}
