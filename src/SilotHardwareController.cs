/*
 * Packed records for performance tiers: 性能体系_数据 is a 32-byte ANSI string plus six Int32 limits (56
 * bytes), and 性能体系_配置项 adds two such strings around it (120 bytes). Each string is truncated to 31
 * characters plus a terminator.
 */
using DG.Tweening;
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;


[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct 性能体系_数据
{
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string 性能类型;
    public Int32 性能等级;
    public Int32 血量上限;
    public Int32 底盘功率上限;
    public Int32 枪口热量上限;
    public Int32 枪口热量每秒冷却值;
    public Int32 射击初速度上限;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct 性能体系_配置项
{
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]//不需要修改
    public string 性能类型;//不需要修改
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string 描述;
    /*以下是等级信息*/
    public 性能体系_数据 Data;
}//性能体系相关定义
