/*
 * Integer role codes held in mutable static fields, Blind and Deaf.
 */
using UnityEngine;

public class ePlayerType {
    // 盲人
    public static int Blind = 1;
    // 聋子
    public static int Deaf = 0;
}
