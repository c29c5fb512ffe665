/*
 * Holds a player's delivery details and converts them to and from a Base64 string of UTF-8 JSON:
 * GetBase64 writes seven keys, and FromBase64 reads six of them back. Validate first checks every
 * field for blank input and only then checks formats. It returns the first failure as a
 * ValidateResult with a message. The nested Validator supplies the blank, length, digit, regex and
 * ID card checks that Validate calls.
 */
namespace ValviDor.Exchange
{
    /// <summary>
    /// 个人信息数据
    /// </summary>
    public class PersonalInfo
    {
        #region 数据结构

        /// <summary>
        /// 姓名
        /// </summary>
        public string Name;
        /// <summary>
        /// 身份证号
        /// </summary>
        public string IDCard;
        /// <summary>
        /// 电话号码(手机)
        /// </summary>
        public string Phone;
        /// <summary>
        /// 具体地址
        /// </summary>
        public string Address;
        /// <summary>
        /// 邮政编码
        /// </summary>
        public string Postal;
        /// <summary>
        /// QQ号
        /// </summary>
        public string QQNum;

        /// <summary>
        /// 获取Base64加密过的JSON字符串
        /// </summary>
        public string GetBase64()
        {
            // Serialize to JSON text
            var dictionary = new System.Collections.Generic.Dictionary<string, object>(6);
            // These key names are the wire format that FromBase64 reads back; "sex" is always
            // written as the string "0" and is never read back.
            dictionary.Add("name", this.Name);
            dictionary.Add("ident", this.IDCard);
            dictionary.Add("phone", this.Phone);
            dictionary.Add("address", this.Address);
            dictionary.Add("post", this.Postal);
            dictionary.Add("sex", "0");         // Deprecated, always 0
            dictionary.Add("qq", this.QQNum);
            var json = MiniJSON.Json.Serialize(dictionary);

            // Encode the text to base64 text
            var jsonBytes = System.Text.Encoding.UTF8.GetBytes(json);
            // The chain is fields, then JSON text, then UTF-8 bytes, then Base64, so non-ASCII
            // text survives as multi-byte UTF-8.
            var base64Text = System.Convert.ToBase64String(jsonBytes);
            return base64Text;
        }
        /// <summary>
        /// 由Base64加密过的JSON字符串获取数据
        /// </summary>
        public static PersonalInfo FromBase64(string base64_encoded)
        {
            // Decode base64 text to JSON text
            var decodedBytes = System.Convert.FromBase64String(base64_encoded);
            var json = System.Text.Encoding.UTF8.GetString(decodedBytes);

            // Deserialize the JSON text
            var dict = MiniJSON.Json.Deserialize(json) as System.Collections.Generic.Dictionary<string, object>;
            // Every key except "sex" must exist, or the dictionary indexer throws
            // KeyNotFoundException. Malformed Base64 throws FormatException, and a JSON null value
            // becomes a null field.
            return new PersonalInfo
            {
                Name = (string)dict["name"],
                IDCard = (string)dict["ident"],
                Phone = (string)dict["phone"],
                Address = (string)dict["address"],
                Postal = (string)dict["post"],
                QQNum = (string)dict["qq"],
            };
        }
        /// <summary>
        /// 验证当前个人信息是否合法
        /// </summary>
        /// <returns>验证结果</returns>
        public ValidateResult Validate()
        {
            // All six blank checks run before any format check, so a blank QQ number together with
            // a malformed phone reports the missing QQ number.
            if (Validator.EmptyTrimmed(this.Name)) return new ValidateResult(false, "姓名必须填写");
            if (Validator.EmptyTrimmed(this.IDCard)) return new ValidateResult(false, "身份证号码必须填写");
            if (Validator.EmptyTrimmed(this.Phone)) return new ValidateResult(false, "电话号码必须填写");
            if (Validator.EmptyTrimmed(this.Address)) return new ValidateResult(false, "地址必须填写");
            if (Validator.EmptyTrimmed(this.Postal)) return new ValidateResult(false, "邮政编码必须填写");
            if (Validator.EmptyTrimmed(this.QQNum)) return new ValidateResult(false, "QQ号必须填写");

            // Format checks run in the order name, ID card, phone, postal code, QQ number,
            // address, and only the first failure's message is returned.
            if (!Validator.Name(this.Name)) return new ValidateResult(false, "姓名过长");
            if (!Validator.IDCard(this.IDCard)) return new ValidateResult(false, "身份证号格式不正确");
            if (!Validator.Phone(this.Phone)) return new ValidateResult(false, "电话号码格式不正确");
            if (!Validator.Postal(this.Postal)) return new ValidateResult(false, "邮政编码格式不正确");
            if (!Validator.QQNum(this.QQNum)) return new ValidateResult(false, "QQ号格式不正确");
            if (!Validator.Address(this.Address)) return new ValidateResult(false, "地址过长");

            return new ValidateResult(true);
        }

        /// <summary>
        /// 验证的结果
        /// </summary>
        public struct ValidateResult
        {
            /// <summary>
            /// 整体信息是否合法
            /// </summary>
            public bool Valid;
            /// <summary>
            /// 错误信息描述
            /// </summary>
            public string ErrorMsg;

            /// <summary>
            /// 不合法的构造方法
            /// </summary>
            public ValidateResult(string errorMsg)
            {
                this.Valid = false;
                this.ErrorMsg = errorMsg;
            }
            /// <summary>
            /// 选择性构造方法
            /// </summary>
            public ValidateResult(bool valid, string errorMsg = null)
            {
                this.Valid = valid;
                this.ErrorMsg = errorMsg;
            }
        }

        #endregion

        #region 验证方法服务类

        /// <summary>
        /// 验证方法服务类
        /// </summary>
        public static class Validator
        {
            #region 通用验证方法

            /// <summary>
            /// True for null, empty or whitespace-only input; Validate runs this first on each
            /// field before the format checks, not all of which accept null.
            /// </summary>
            public static bool EmptyTrimmed(string str) { return str == null || str == string.Empty || str.Trim() == string.Empty; }

            public static bool Digits(string str)
            {
                if (str == null) return false;
                // Only ASCII '0' to '9' pass, and an empty string passes too because the loop
                // never runs.
                for (int i = 0; i < str.Length; i++) if ('0' > str[i] || str[i] > '9') return false;
                return true;
            }

            public static bool UTF8BufferLength(string str, int maxBytes)
            {
                // Counts UTF-8 bytes, not characters. The 90-byte name limit allows 90 ASCII
                // letters or 30 characters that take three bytes each, and the 360-byte address
                // limit allows 120 such characters. Encoding.GetByteCount throws on null.
                return System.Text.Encoding.UTF8.GetByteCount(str) <= maxBytes;
            }

            public static bool Name(string str) { return UTF8BufferLength(str, 90); }

            public static bool Address(string str) { return UTF8BufferLength(str, 360); }

            public static bool Digits(string str, int length)
            {
                if (str == null || str.Length != length) return false;
                return Digits(str);
            }

            public static bool QQNum(string str)
            {
                uint q;
                // Surrounding spaces are trimmed before parsing as uint, and values below 10000
                // fail: "9999" is rejected while " 10000 " is accepted. Values beyond the uint
                // range fail to parse.
                var success = uint.TryParse(str.Trim(), out q);

                return success && q >= 10000;
            }

            /// <summary>
            /// Accepts exactly 11 digits starting with 1; strings of 10 or 12 digits fail.
            /// </summary>
            public static bool Phone(string str) { return Regex(str, @"^1\d{10}$"); }

            /// <summary>
            /// Exactly six ASCII digits.
            /// </summary>
            public static bool Postal(string str) { return Digits(str, 6); }

            public static bool Regex(string str, string regex)
            {
                if (str == null) return false;
                // A new Regex is built on every call, and any match counts as success, so each
                // pattern must carry its own anchors, as Phone's does.
                var regexObj = new System.Text.RegularExpressions.Regex(regex);
                var result = regexObj.Match(str);
                return result.Success;
            }

            #endregion

            #region 身份证的验证

            /// <summary>
            /// Seventeen weights, one for each of the first 17 characters of an 18-character
            /// number, used in the checksum below.
            /// </summary>
            private static readonly int[] IDCardChecksumWeight = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
            public static bool IDCard(string str)
            {
                if (str == null) return false;

                // Format & YYYYMMdd validation
                var idCardRegex1 = new System.Text.RegularExpressions.Regex(@"^(?<r1>\d{2})(?<r2>\d{2})(?<r3>\d{2})(?<ymd>\d{6})\d{3}$");
                // The 15-character form is all digits with a six-digit date; the 18-character form
                // has an eight-digit date and ends in a digit, X or x. The lengths differ, so at
                // most one pattern matches.
                var idCardRegex2 = new System.Text.RegularExpressions.Regex(@"^(?<r1>\d{2})(?<r2>\d{2})(?<r3>\d{2})(?<ymd>\d{8})\d{3}(?<c>[\dXx])$");
                var result1 = idCardRegex1.Match(str);
                var result2 = idCardRegex2.Match(str);
                if (!result1.Success && !result2.Success) return false;
                var v1 = int.Parse(result2.Success ? result2.Groups["r1"].Value : result1.Groups["r1"].Value);
                var v2 = int.Parse(result2.Success ? result2.Groups["r2"].Value : result1.Groups["r2"].Value);
                var v3 = int.Parse(result2.Success ? result2.Groups["r3"].Value : result1.Groups["r3"].Value);
                // The first two digits must be at least 10, so a number starting with 09 is
                // rejected.
                if (v1 < 10 || v2 < 0 || v3 < 0) return false;
                // A 15-character number gets "19" in front of its six-digit date, so 850315
                // becomes 19850315. TryParseExact then rejects dates that do not exist, such as
                // 19990230.
                var ymdString = result2.Success ? result2.Groups["ymd"].Value : ("19" + result1.Groups["ymd"].Value);
                System.DateTime date;
                if (!System.DateTime.TryParseExact(ymdString, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date))
                {
                    return false;
                }

                // Checksum validation(only when given 18 characters)
                if (result2.Success)
                {
                    var sum = 0;
                    for (int i = 0; i < 17; i++) sum += (int)char.GetNumericValue(str[i]) * IDCardChecksumWeight[i];
                    // The weighted digit sum r = sum % 11 is mapped by (12 - r) % 11: r = 0 gives
                    // 1, r = 1 gives 0, and r = 2 gives 10, which the last character must express
                    // as X or x.
                    var checksumCalculated = (12 - sum % 11) % 11;
                    var checksumGiven = char.ToUpper(str[17]) == 'X' ? 10 : (int)char.GetNumericValue(str[17]);
                    if (checksumGiven != checksumCalculated) return false;
                }

                return true;
            }

            #endregion
        }

        #endregion
    }
}
