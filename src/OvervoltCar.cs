/*
 * Holds three overvolt skill flags (acceleration, speed, holding) and converts them to and from a
 * three-digit string such as "101"; the fill value is the share of flags equal to 1.
 */
using UnityEngine;

public class OvervoltCar {

    public enum SkillType
    {
        NONE,
        ACCELERATION,
        SPEED,
        HOLDING
    }

    public int overvoltAcc;
    public int overvoltSpeed;
    public int overvoltHold;

    public OvervoltCar()
    {
        this.overvoltAcc = 0;
        this.overvoltSpeed = 0;
        this.overvoltHold = 0;
    }

    public void FillOvervoltFromString(string over) {
        // Expects at least three characters, read as digits in the order acceleration, speed,
        // holding.
        this.overvoltAcc = (int) System.Char.GetNumericValue(over[0]);
        this.overvoltSpeed = (int) System.Char.GetNumericValue(over[1]);
        this.overvoltHold = (int) System.Char.GetNumericValue(over[2]);
    }

    public string GetOvervoltStringFormat()
    {
        return string.Empty + this.overvoltAcc + this.overvoltSpeed + this.overvoltHold;
    }

    public void SetOvervoltSkill(SkillType t) {
        // Skills can only be switched on here; NONE changes nothing.
        switch (t) {
            case SkillType.ACCELERATION:
                this.overvoltAcc = 1;
                break;
            case SkillType.SPEED:
                this.overvoltSpeed = 1;
                break;
            case SkillType.HOLDING:
                this.overvoltHold = 1;
                break;
        }
    }

    /// <summary>
    /// Counts '1' characters in the string form, so "110" gives 2/3 and a flag of 2 adds nothing.
    /// </summary>
    public float FillingOfOvervolt() {
        string overs = GetOvervoltStringFormat();

        int count = 0;
        for (int i = 0; i < overs.Length; i++) {
            if(overs[i] == '1') {
                count++;
            }
        }
        return (float) count / overs.Length;
    }
}
