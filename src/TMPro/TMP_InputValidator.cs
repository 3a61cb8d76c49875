/*
 * Two TMP_InputField validators, each of which inserts an accepted character at pos itself and
 * returns it, or returns '\0' to reject it. The phone validator caps the text at 11 characters and
 * accepts digits and '_'. The digit validator accepts only 0-9 and has no length limit.
 */
using System;
using UnityEngine;

namespace TMPro
{
    /// <summary>
    /// 手机号 输入限制
    /// </summary>
    [Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        public override char Validate(ref string text, ref int pos, char ch)
        {
            // Clamping keeps Insert in range even if the caret lies past the end of the text.
            pos = Mathf.Clamp(pos, 0, text.Length);

            if (text.Length >= 11)
            {
                return '\0';
            }
            if (!((ch >= '0' && ch <= '9') || ch == '_'))
            {
                return '\0';
            }

            // '_' is accepted and returned but never inserted into the text.
            if (ch != '_')
            {
                text = text.Insert(pos, ch.ToString());
                pos += 1;
            }
            return ch;
        }
    }

    /// <summary>
    /// 数字 输入限制
    /// </summary>
    [Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {
        public override char Validate(ref string text, ref int pos, char ch)
        {
            if (ch >= '0' && ch <= '9')
            {
                // pos is not clamped here, so it must already lie within 0..text.Length.
                text = text.Insert(pos, ch.ToString());
                pos += 1;
                return ch;
            }

            return '\0';
        }
    }
}
