/*
 * Static integer helpers: a power-of-two lookup, a test for whether an int's set bits form one
 * unbroken run, an adjacency test between grid cells and axis-aligned lines, a level-based formula
 * evaluator, and an int-to-bool conversion. isBitConsecutiveInt builds on the power-of-two lookup
 * and returns its answer as a startEndCord. isDivideStep compares two lineCord values. The methods
 * share no state.
 */
using System.Collections.Generic;
using UnityEngine;

public class MyMathf
{
    /// <summary>
    /// Returns k when n is exactly 2^k for k from 0 to 25; for example, 4096 gives 12. Any other
    /// value, including 0, negatives and 2^26 or above, gives -1.
    /// </summary>
    public static int isPowerTwoIntUnder33554432(int n)
    {
        switch (n)
        {
            case 1:
                {
                    return 0;
                }
            case 2:
                {
                    return 1;
                }
            case 4:
                {
                    return 2;
                }
            case 8:
                {
                    return 3;
                }
            case 16:
                {
                    return 4;
                }
            case 32:
                {
                    return 5;
                }
            case 64:
                {
                    return 6;
                }
            case 128:
                {
                    return 7;
                }
            case 256:
                {
                    return 8;
                }
            case 512:
                {
                    return 9;
                }
            case 1024:
                {
                    return 10;
                }
            case 2048:
                {
                    return 11;
                }
            case 4096:
                {
                    return 12;
                }
            case 8192:
                {
                    return 13;
                }
            case 16384:
                {
                    return 14;
                }
            case 32768:
                {
                    return 15;
                }
            case 65536:
                {
                    return 16;
                }
            case 131072:
                {
                    return 17;
                }
            case 262144:
                {
                    return 18;
                }
            case 524288:
                {
                    return 19;
                }
            case 1048576:
                {
                    return 20;
                }
            case 2097152:
                {
                    return 21;
                }
            case 4194304:
                {
                    return 22;
                }
            case 8388608:
                {
                    return 23;
                }
            case 16777216:
                {
                    return 24;
                }
            case 33554432:
                {
                    return 25;
                }
        }
        return -1;
    }

    /// <summary>
    /// Finds where the single run of 1 bits in n lies, numbering positions from 1 at the most
    /// significant bit to 32 at the least significant. Example: 12 (binary 1100) has 2 trailing
    /// zeros and a run of 2, so start is 33-2-2 = 29 and end is 30. Zero and any value whose set
    /// bits are not contiguous both return (0,0).
    /// </summary>
    public static startEndCord isBitConsecutiveInt(int n)
    {
        int trailingZeroCount = 0;
        int runLength = 0;
        if (n == 0)
        {
            return new startEndCord(0, 0);
        }
        // Shifts out the trailing zeros while counting them. Afterwards n is odd, so n+1 is a
        // power of two exactly when n is a run of ones. For n = 0 this loop would never end, hence
        // the early return.
        for (; n % 2 == 0; n >>= 1)
        {
            trailingZeroCount += 1;
        }
        runLength = isPowerTwoIntUnder33554432(n + 1);
        // n & (n+1) is 0 only when n is all ones from bit 0 up. For example, 5 (binary 101) gives
        // 5 & 6 = 4, so the run is broken and runLength stays -1.
        if (runLength < 0 && (n & (n + 1)) == 0)
        {
            // The lookup stops at 2^25: a longer run, or one up to the top bit (n is -1 then), is
            // counted bit by bit.
            for (runLength = 0; runLength < 32 - trailingZeroCount && ((n >> runLength) & 1) == 1; runLength++)
            {
            }
        }
        if (runLength < 0)
        {
            return new startEndCord(0, 0);
        }
        // end is the position of the lowest set bit and start that of the highest. runLength +
        // trailingZeroCount is at most 32, so both values lie in 1..32 and fit the byte casts.
        return new startEndCord((byte)(33 - runLength - trailingZeroCount), (byte)(32 - trailingZeroCount));

    }

    /// <summary>
    ///两条线是否完全独立，判断是否该分裂节点 
    /// </summary>
    /// <param name="lc1">线1</param>
    /// <param name="lc2">线2</param>
    /// <returns></returns>
    public static bool isDivideStep(lineCord lc1, lineCord lc2)
    {
        //分情况讨论
        if (lc1.x1 == lc1.x2 && lc1.y1 == lc1.y2
            && lc2.x1 == lc2.x2 && lc2.y1 == lc2.y2)
        {
            //都是确定点
            //相邻判断两点的相邻
            if ((lc1.x1 == lc2.x1 && (lc1.y1 - lc2.y1 == 1 || lc1.y1 - lc2.y1 == -1 || lc1.y1 - lc2.y1 == 0))
                || lc1.y1 == lc2.y1 && (lc1.x1 - lc2.x1 == 1 || lc1.x1 - lc2.x1 == -1 || lc1.x1 - lc2.x1 == 0))
            {
                //相邻或重合
                return false;

            }
            else
            {
                // Two single cells touch only when they share a row or column and differ by at
                // most 1. Diagonal neighbours such as (0,0) and (1,1) count as apart and return
                // true.
                return true;
            }

        }//确定点.

        else if (lc1.x1 == lc1.x2 && lc1.y1 == lc1.y2)
        {
            //lc1是确定点，lc2不是确定点
            if (lc2.x1 == lc2.x2)
            {
                //lc2是竖线
                if (lc1.x1 == lc2.x1)
                {
                    //x相同，需要二次判断
                    if (lc1.y1 >= lc2.y1 - 1 && lc1.y1 <= lc2.y2 + 1)
                        return false;
                    else return true;
                }
                else return true;

            }
            else if (lc2.y1 == lc2.y2)
            {
                //y等于终点，则是横线
                if (lc1.y1 == lc2.y1)
                {
                    //y相同，需要二次判断
                    if (lc1.x1 >= lc2.x1 - 1 && lc1.x1 <= lc2.x2 + 1)
                        return false;
                    else return true;
                }
                else return true;

            }
        }//线的起点终点；左点。
        else if (lc2.x1 == lc2.x2 && lc2.y1 == lc2.y2)
        {
            //lc2是确定点，lc1不是确定点
            if (lc1.x1 == lc1.x2)
            {
                //lc1是竖线
                if (lc1.x1 == lc2.x1)
                {
                    //x相同，需要二次判断
                    if (lc2.y1 >= lc1.y1 - 1 && lc2.y1 <= lc1.y2 + 1)
                        return false;
                    else return true;
                }
                else return true;
            }
            else if (lc1.y1 == lc1.y2)
            {
                // A point touches a horizontal line when it is on the line's row and its x lies
                // within one cell of [x1, x2], which assumes x1 <= x2. The vertical cases above
                // use the same one-cell margin on y.
                if (lc1.y1 == lc2.y1)
                {
                    //y相同，需要二次判断
                    if (lc2.x1 >= lc1.x1 - 1 && lc2.x1 <= lc1.x2 + 1)
                        return false;
                    else return true;
                }
                else return true;
            }
        }
        else
        {
            //都是轮廓线
            //分类讨论
            if (lc1.x1 == lc1.x2 && lc2.x1 == lc2.x2)
            {
                //都为竖线
                if (lc1.x1 == lc2.x1)
                {
                    //都为竖线
                    //x相同
                    if (lc1.y2 < (lc2.y1 - 1) || lc1.y1 > (lc2.y2 + 1))
                    {
                        // Two vertical lines on one column are apart only with at least one empty
                        // cell between them. y 0..2 and 3..5 touch and return false; y 0..2 and
                        // 4..5 return true.
                        return true;
                    }
                    else return false;
                }
                else return true;




            }
            else if (lc1.y1 == lc1.y2 && lc2.y1 == lc2.y2)
            {
                if (lc1.y1 == lc2.y1)
                {
                    //都为横线
                    if (lc1.x2 < (lc2.x1 - 1) || lc1.x1 > (lc2.x2 + 1))
                    {
                        // Same rule for two horizontal lines on one row, using x.
                        return true;
                    }
                    else return false;
                }
                else return true;
            }
            //一横一竖


            else
            {
                // A vertical and a horizontal line always count as apart here, even if they cross
                // or touch.
                return true;
            }
        }
        // Reached only when a point is compared with a line that is neither vertical nor
        // horizontal; that pair counts as not apart.
        return false;
    }

    /// <summary>
    /// 根据系数列表与等级来获得函数运算值
    /// </summary>
    /// <param name="coefs"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    public static int GetFuncValueByCoefAndLv(List<float> coefs, int lv)
    {
        // The coefficient count picks the formula. For 4 or 6 entries coefs[3] is a period: level
        // wraps by it before the quadratic, so coefs[3] below 1 makes the modulo divide by zero.
        // Example: coefs {1,0,0,5}, lv 7 gives wrappedLv 2 and result 4.
        if (coefs.Count == 4)
        {
            //二次函数
            int wrappedLv = lv % Mathf.FloorToInt(coefs[3]);

            return Mathf.FloorToInt(coefs[0] * wrappedLv * wrappedLv + coefs[1] * wrappedLv + coefs[2]);
        }
        if (coefs.Count == 6)
        {
            //二次函数,a
            int wrappedLv = lv % Mathf.FloorToInt(coefs[3]);

            // Adds a linear term on the unwrapped level and a constant to the count-4 result.
            return Mathf.FloorToInt(coefs[0] * wrappedLv * wrappedLv + coefs[1] * wrappedLv + coefs[2] + lv * coefs[4] + coefs[5]);
        }
        // Linear: coefs[0] + lv*coefs[1], floored. {10, 2.5} at lv 3 gives 17.5, which becomes 17.
        // Flooring rounds down, so -0.5 becomes -1, not 0.
        if (coefs.Count == 2)
        {
            //一次函数
            return Mathf.FloorToInt(coefs[0] + lv * coefs[1]);
        }
        // Power form: coefs[0]*lv^coefs[1] + coefs[2]. {2, 2, 1} at lv 3 gives 19.
        if (coefs.Count == 3)
        {
            //负指数
            return Mathf.FloorToInt(coefs[0] * Mathf.Pow(lv, coefs[1]) + coefs[2]);
        }
        if (coefs.Count == 1)
        {
            //没有等级相关函数
            return Mathf.FloorToInt(coefs[0]);
        }
        // Any other count, including 0 and 5, returns 0.
        return 0;
    }

    /// <summary>
    /// 0是假，1是真
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public static bool IntToBool(int i)
    {
        // Any non-zero value, negatives included, is true.
        if (i == 0)
        {
            return false;
        }
        return true;
    }
}

/// <summary>
/// Bit positions from isBitConsecutiveInt, where 1 is the most significant bit; (0,0) means there
/// is no single run.
/// </summary>
public struct startEndCord
{
    public byte start;
    public byte end;
    public startEndCord(byte a, byte b)
    {
        start = a;
        end = b;
    }
}

/// <summary>
/// 这种类型的线不是用来画
/// 而是用来判断，这四个点必然是一个不穿对角的，且两端水平或垂直的轮廓
/// </summary>
public struct lineCord
{
    /// <summary>
    /// The range checks in isDivideStep read (x1,y1) as the lower end. A line whose two ends are
    /// equal is a single cell.
    /// </summary>
    public int x1;
    public int y1;
    public int x2;
    public int y2;
    public int winner;

    public lineCord(int _x1, int _y1, int _x2, int _y2, int _winner)
    {
        x1 = _x1;
        y1 = _y1;
        x2 = _x2;
        y2 = _y2;
        winner = _winner;
    }
}
