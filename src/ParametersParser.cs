using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrotia.ToastNotifier
{
    #region Enums
    /// <summary>
    /// Possible parsing errors
    /// </summary>
    public enum ParseError
    {
        /// <summary>
        /// Parsed with success
        /// </summary>
        OK = 0,

        /// <summary>
        /// /CreateShortCut /TARGET parameter was not found, although
        /// the /CreateShortCut key was provided
        /// </summary>
        CREATE_SHORTCUT_TARGET_ARGUMENT_MISSING = -1,

        /// <summary>
        /// /CreateShortCut /PATH parameter was not found, although
        /// the /CreateShortCut key was provided
        /// </summary>
        CREATE_SHORTCUT_PATH_ARGUMENT_MISSING = -2,

        /// <summary>
        /// /CreateShortCut /DESCRIPTION parameter was not found, although
        /// the /CreateShortCut key was provided
        /// </summary>
        CREATE_SHORTCUT_DESCRIPTION_ARGUMENT_MISSING = -3,

        /// <summary>
        /// /SetAppID /APPID parameter was not found, although
        /// the /SetAppID key was provided
        /// </summary>
        SET_APP_ID_APPID_ARGUMENT_MISSING = -4,

        /// <summary>
        /// SetAppID /PATH parameter was not found, although
        /// the /SetAppID key was provided
        /// </summary>
        SET_APP_ID_PATH_ARGUMENT_MISSING = -5,

        /// <summary>
        /// /SendMessage /MESSAGE parameter was not found, although
        /// the /SendMessage key was provided
        /// </summary>
        SEND_MESSAGE_MESSAGE_ARGUMENT_MISSING = -6,

        /// <summary>
        /// /SendMEssage /APPID parameter was not found, although
        /// the /SendMessage key was parsed so far
        /// </summary>
        SEND_MESSAGE_APPID_ARGUMENT_MISSING = -7,

        /// <summary>
        /// An error occured (general error, specific parsing errors can 
        /// be found in the respective Parameter_Missing states
        /// </summary>
        COMMON_PARSE_ERROR = -8,

        /// <summary>
        /// Used internaly to skip unnecessary parsing
        /// </summary>
        PARSE_SKIPPED = 1000,
    };
    #endregion

    /// <summary>
    /// This class is a representation of valid key names for this specific toast notifier
    /// appplication
    /// </summary>
    public sealed class ParameterKey
    {
        #region Parameter pairs - USE THESE TO FETCH PARAMS
        /// <summary>
        /// CreateShortcut parameter that is followed by /TARGET (and its value),
        /// /PATH (and its value) and /DESCRIPTION (and its value)
        /// </summary>
        public static readonly ParameterKey CREATE_SHORTCUT = new ParameterKey("/CreateShortCut");

        /// <summary>
        /// Target parameter that is followed by the target
        /// (directory or file) GUID
        /// </summary>
        public static readonly ParameterKey CREATE_SHORTCUT_TARGET = new ParameterKey("/TARGET");

        /// <summary>
        /// Path parameter that is followed by the target path
        /// where the shortcut is to be created, alongside the
        /// ".lnk" extension
        /// </summary>
        public static readonly ParameterKey CREATE_SHORTCUT_PATH = new ParameterKey("/PATH");

        /// <summary>
        /// Description parameter that is followed by the description
        /// of the shortcut
        /// </summary>
        public static readonly ParameterKey CREATE_SHORTCUT_DESCRIPTION = new ParameterKey("/DESCRIPTION");

        /// <summary>
        /// SetAppID parameter that is to be followed by /PATH and /APPID
        /// </summary>
        public static readonly ParameterKey SET_APP_ID = new ParameterKey("/SetAppID");

        /// <summary>
        /// AppID parameter that is to be follwed by an
        /// application GUID
        /// </summary>
        public static readonly ParameterKey SET_APP_ID_APPID = new ParameterKey("/APPID");

        /// <summary>
        /// Path parameter that is to be followed be the path
        /// of the target application executable
        /// </summary>
        public static readonly ParameterKey SET_APP_ID_PATH = new ParameterKey("/PATH");

        /// <summary>
        /// SendMessage parameter that is to be followed by /MESSAGE and /APPID
        /// </summary>
        public static readonly ParameterKey SEND_MESSAGE = new ParameterKey("/SendMessage");

        /// <summary>
        /// Message parameter that is to be followed by the
        /// formated message text
        /// </summary>
        public static readonly ParameterKey SEND_MESSAGE_MESSAGE = new ParameterKey("/MESSAGE");

        /// <summary>
        /// AppID parameter that is to be followed by the
        /// application GUID
        /// </summary>
        public static readonly ParameterKey SEND_MESSAGE_APPID = new ParameterKey("/APPID");

        /// <summary>
        /// This parameter serves as a check against errors
        /// </summary>
        public static readonly ParameterKey UNDEFINED = new ParameterKey("UNDEFINED");


        #endregion

        #region Constructors & properties & functions
        /// <summary>
        /// Standard private constructor for private readonly
        /// parameters instantiation
        /// </summary>
        /// <param name="value">The parameter to be stored</param>
        private ParameterKey(string value)
        {
            // Only the static instances call this constructor, so every key other than a copy is
            // one of the fixed names listed above.
            Value = value;
        }

        /// <summary>
        /// Standard copy constructor
        /// </summary>
        /// <param name="source">The ParameterKey to be replicated</param>
        public ParameterKey(ParameterKey source)
        {
            // A copy holds the same text but is a distinct object. ParameterKey does not override
            // Equals or GetHashCode, so a copy will not find entries stored under the original in
            // the parser's dictionary.
            Value = source.Value;
        }

        /// <summary>
        /// The internal value of the parameter key
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// Implicit conversion from ParameterKey to string
        /// </summary>
        /// <param name="parameterKey">The ParameterKey instance to be converted</param>
        /// <returns>The wrapped value of the parameter key</returns>
        public static implicit operator string(ParameterKey parameterKey)
        {
            // This lets a key be used wherever a string is expected. A null key would throw here
            // rather than convert to null.
            return parameterKey.Value;
        }
        #endregion
    }

    /// <summary>
    /// Class that wraps a parameter to be parsed
    /// </summary>
    class Parameter
    {
        #region Fields & properties & constructor
        /// <summary>
        /// The raw key text and its value, kept apart from Key. Key stays UNDEFINED until TryParse
        /// matches a known key.
        /// </summary>
        private KeyValuePair<string, string> pair;

        /// <summary>
        /// The Key found in the raw text
        /// </summary>
        public ParameterKey Key { get; private set; }

        /// <summary>
        /// The Value associated to the key in the raw text
        /// </summary>
        public string Value { get { return pair.Value; } }

        /// <summary>
        /// Standard public constructor
        /// </summary>
        /// <param name="rawText">The raw key value pair</param>
        public Parameter(string rawText)
        {
            // UNDEFINED marks a parameter whose text has not yet matched any known key.
            Key = ParameterKey.UNDEFINED;

            // split the raw text in key/value form
            string[] pairParts = rawText.Split(new char[] { '=' }, 2);

            // the pair is in forme <parameter>, default value: true
            if (pairParts.Length == 1)
            {
                // A bare flag such as "/TARGET" is accepted and given the value "true". So a
                // command option written without '=' still counts as present.
                pair = new KeyValuePair<string, string>(pairParts[0], "true");
                // The split is limited to two parts, so only the first '=' separates key from
                // value. For example, "/MESSAGE=a=b" yields the value "a=b", and "/PATH=" yields
                // an empty value.
                return;
            }

            // the pair is in form <parameter>=<value>
            pair = new KeyValuePair<string, string>(pairParts[0], pairParts[1]);
        }
        #endregion

        #region Functions
        /// <summary>
        /// Try to parse a key and store it if it's succesfull
        /// </summary>
        /// <param name="key">The key to try and parse</param>
        /// <returns>true or false for success or failure</returns>
        public bool TryParse(ParameterKey key)
        {
            // the raw text parameter key does not match the 
            // given key
            if (!string.Equals(pair.Key, key.Value, StringComparison.OrdinalIgnoreCase))
            {
                // The comparison ignores case, so "/AppID" matches "/APPID" as in the
                // documented examples.
                return false;
            }

            // cache hit and store the key
            Key = key;

            // Key now refers to the shared static instance, which is the same object used as the
            // dictionary key when the parameter is stored.
            return true;
        }
        #endregion
    }

    /// <summary>
    /// A parser that parses a set of keys (parameters) and the associated values
    /// </summary>
    public class ParametersParser
    {
        #region Fields
        /// <summary>
        /// Keys compare by reference, because ParameterKey has no equality override.
        /// CREATE_SHORTCUT_PATH and SET_APP_ID_PATH both wrap "/PATH", and SEND_MESSAGE_APPID and
        /// SET_APP_ID_APPID both wrap "/APPID", yet each pair is stored as separate entries. Look
        /// values up with the static instances only.
        /// </summary>
        private Dictionary<ParameterKey, Parameter> parameters = new Dictionary<ParameterKey, Parameter>();
        #endregion

        #region Functions
        /// <summary>
        /// Try to get the value of a key, if any
        /// </summary>
        /// <param name="key">The key for which the value needs to be extracted</param>
        /// <param name="value">The found value</param>
        /// <returns>True or false for success or failure</returns>
        public bool TryGetValue(ParameterKey key, out string value)
        {
            Parameter recovered;
            if (!parameters.TryGetValue(key, out recovered))
            {
                // When the key is not set, the out value is an empty string rather than null, and
                // the method returns false.
                value = "";
                return false;
            }

            // return the associated value
            value = recovered.Value;
            return true;
        }

        /// <summary>
        /// Check wether a specified key is set
        /// </summary>
        /// <param name="key">The key to be checked</param>
        /// <returns>True or false, for set or not set</returns>
        public bool IsSet(ParameterKey key)
        {
            // A key is present only if the whole command it belongs to parsed successfully.
            // Options from a command that failed part-way are never added.
            return parameters.ContainsKey(key);
        }

        /// <summary>
        /// Parse a set of input parameters (keys)
        /// </summary>
        /// <param name="inputParameters">The keys to be parsed</param>
        /// <returns>The error with which parsing was assesed, OK for success, 
        /// otherwise see Parameter_Missing_States</returns>
        public ParseError Parse(string[] inputParameters)
        {
            // An empty argument array skips the loop and ends in the final check, which returns
            // COMMON_PARSE_ERROR.
            int currentPosition = 0;
            ParseError returnError = ParseError.COMMON_PARSE_ERROR;

            // loop input parameters
            while (currentPosition < inputParameters.Length)
            {
                // The loop remembers where this pass started so it can tell whether any of the
                // three command parsers consumed input.
                int position = currentPosition;

                // try parsing a CreateShortcut
                returnError = TryParseCreateShortcut(ref inputParameters, ref currentPosition);
                // PARSE_SKIPPED means the token here does not start this command, so the loop
                // carries on. Any other non-OK value means the command name was found but an
                // option after it was wrong, and parsing stops with that error.
                if (returnError != ParseError.OK && returnError != ParseError.PARSE_SKIPPED)
                {
                    return returnError;
                }

                // Try parsing a SendMessage
                returnError = TryParseSendMessage(ref inputParameters, ref currentPosition);
                if (returnError != ParseError.OK && returnError != ParseError.PARSE_SKIPPED)
                {
                    return returnError;
                }

                // Try parsing a SetAppId
                returnError = TryParseSetAppId(ref inputParameters, ref currentPosition);
                if (returnError != ParseError.OK && returnError != ParseError.PARSE_SKIPPED)
                {
                    return returnError;
                }

                // no parse hit
                if (currentPosition == position)
                {
                    // A token that starts no command is skipped one at a time. This is also how
                    // stray tokens between commands are passed over.
                    currentPosition++;
                }
            }

            // no valid configuration found
            if (!IsSet(ParameterKey.CREATE_SHORTCUT) && !IsSet(ParameterKey.SEND_MESSAGE) && !IsSet(ParameterKey.SET_APP_ID))
            {
                // This check is reached only when no command returned an error. Input that
                // contained none of the three commands is still reported as a failure.
                return ParseError.COMMON_PARSE_ERROR;
            }

            // success in parsing the arguments
            return ParseError.OK;
        }

        /// <summary>
        /// Try to parse a CreateShortcut, following Target, Path and Description and their
        /// respective values. The structure of the command must be:
        /// /CreateShortCut /Target={} /Description="Description of the shortcut" /Path="Path where the shortcut will be created alongside .lnk".
        /// E.g.: /CreateShortCut /Target={01C9ECB1-0BCA-42a6-BF38-3D445A010EE1} /Description="google.at" /Path="Desktop\GoogleLink.lnk"
        /// </summary>
        /// <param name="inputParameters">Parameters</param>
        /// <param name="position">The position where to start the parsing from, will be updated with success</param>
        /// <returns>ParseError</returns>
        private ParseError TryParseCreateShortcut(ref string[] inputParameters, ref int position)
        {
            // check if the parser has skipped
            if (position + 3 >= inputParameters.Length)
            {
                // The command needs four tokens, at position through position + 3. For example,
                // with Length 4 and position 0, the test is 3 >= 4, which is false, so parsing
                // continues. With Length 3 the command is treated as absent rather than
                // incomplete.
                return ParseError.PARSE_SKIPPED;
            }

            // try to parse the CreateShortcut part
            Parameter csParameter = new Parameter(inputParameters[position]);
            if (!csParameter.TryParse(ParameterKey.CREATE_SHORTCUT))
            {
                return ParseError.PARSE_SKIPPED;
            }

            // try to parse the TARGET part
            Parameter tgParameter = new Parameter(inputParameters[position + 1]);
            if (!tgParameter.TryParse(ParameterKey.CREATE_SHORTCUT_TARGET))
            {
                // The options must follow the command name in exactly this order: TARGET, PATH,
                // DESCRIPTION. The same options in another order are reported as missing.
                return ParseError.CREATE_SHORTCUT_TARGET_ARGUMENT_MISSING;
            }

            // try to parse the PATH part
            Parameter pParameter = new Parameter(inputParameters[position + 2]);
            if (!pParameter.TryParse(ParameterKey.CREATE_SHORTCUT_PATH))
            {
                return ParseError.CREATE_SHORTCUT_PATH_ARGUMENT_MISSING;
            }

            // try to parse the DESCRIPTION part
            Parameter dParameter = new Parameter(inputParameters[position + 3]);
            if (!dParameter.TryParse(ParameterKey.CREATE_SHORTCUT_DESCRIPTION))
            {
                return ParseError.CREATE_SHORTCUT_DESCRIPTION_ARGUMENT_MISSING;
            }

            // a command given twice is a parse error
            if (IsSet(ParameterKey.CREATE_SHORTCUT))
            {
                return ParseError.COMMON_PARSE_ERROR;
            }

            // Values are stored only after all four tokens have matched, so a failed command
            // leaves the dictionary unchanged.
            parameters.Add(ParameterKey.CREATE_SHORTCUT, csParameter);
            parameters.Add(ParameterKey.CREATE_SHORTCUT_TARGET, tgParameter);
            parameters.Add(ParameterKey.CREATE_SHORTCUT_PATH, pParameter);
            parameters.Add(ParameterKey.CREATE_SHORTCUT_DESCRIPTION, dParameter);

            // move the pointer to the first unparsed input parameter
            position = position + 3 + 1;

            // On success position has moved past all four consumed tokens.
            return ParseError.OK;
        }

        /// <summary>
        /// Try to parse a SendMessage, following AppId and the Message. The structure of the command
        /// must be:
        /// /SendMessage /AppID={} /MESSAGE="raw toast notification message formatted to XML without any enclosing markups".
        /// E.g.: /SendMessage /AppID={6D809377-6AF0-444b-8957-A3773F02200E}\DalrotiaToastNotifier /MESSAGE="<toast><visual><binding template="ToastText01">bla</binding></visual></toast>"
        /// </summary>
        /// <param name="inputParameters">Parameters</param>
        /// <param name="position">The position where to start the parsing from, will be updated on success</param>
        /// <returns>ParseError</returns>
        private ParseError TryParseSendMessage(ref string[] inputParameters, ref int position)
        {
            // check if the parser has skipped
            if (position + 2 >= inputParameters.Length)
            {
                // This command needs three tokens, at position through position + 2. With fewer
                // remaining it counts as absent, even if "/SendMessage" is present.
                return ParseError.PARSE_SKIPPED;
            }

            // try to parse the SendMessage part
            Parameter smParameter = new Parameter(inputParameters[position]);
            if (!smParameter.TryParse(ParameterKey.SEND_MESSAGE))
            {
                return ParseError.PARSE_SKIPPED;
            }

            // try to parse the APPID part
            Parameter aParameter = new Parameter(inputParameters[position + 1]);
            // APPID must come before MESSAGE. A swapped pair reports the APPID as missing.
            if (!aParameter.TryParse(ParameterKey.SEND_MESSAGE_APPID))
            {
                return ParseError.SEND_MESSAGE_APPID_ARGUMENT_MISSING;
            }

            // try to parse the MESSAGE part
            Parameter msParameter = new Parameter(inputParameters[position + 2]);
            if (!msParameter.TryParse(ParameterKey.SEND_MESSAGE_MESSAGE))
            {
                return ParseError.SEND_MESSAGE_MESSAGE_ARGUMENT_MISSING;
            }

            // a command given twice is a parse error
            if (IsSet(ParameterKey.SEND_MESSAGE))
            {
                return ParseError.COMMON_PARSE_ERROR;
            }

            // Storing happens only after all three tokens have matched.
            parameters.Add(ParameterKey.SEND_MESSAGE, smParameter);
            parameters.Add(ParameterKey.SEND_MESSAGE_APPID, aParameter);
            parameters.Add(ParameterKey.SEND_MESSAGE_MESSAGE, msParameter);

            // move the pointer to the first unparsed input parameter
            position = position + 2 + 1;
            return ParseError.OK;
        }

        /// <summary>
        /// Try to parse a SetAppID, following Path and AppId. The structure of the command must be:
        /// /SetAppID /PATH="Path to executable" /AppID={}.
        /// E.g.: /SetAppID /PATH=".\ToastNotifier.exe" /AppID={6D809377-6AF0-444b-8957-A3773F02200E}\DalrotiaToastNotifier
        /// </summary>
        /// <param name="inputParameters">Parameters</param>
        /// <param name="position">The position where to start the parsing from, will be updated on success</param>
        /// <returns>ParseError</returns>
        private ParseError TryParseSetAppId(ref string[] inputParameters, ref int position)
        {
            // check if the parser has skipped
            if (position + 2 >= inputParameters.Length)
            {
                // This command also needs three tokens. If fewer remain, a trailing "/SetAppID" is
                // skipped and does not raise a missing-argument error.
                return ParseError.PARSE_SKIPPED;
            }

            // try to parse the SetAppId part
            Parameter saParameter = new Parameter(inputParameters[position]);
            if (!saParameter.TryParse(ParameterKey.SET_APP_ID))
            {
                return ParseError.PARSE_SKIPPED;
            }

            // try to parse the Path part
            Parameter pParameter = new Parameter(inputParameters[position + 1]);
            // PATH must come before APPID here, the opposite of the order SendMessage requires for
            // its options.
            if (!pParameter.TryParse(ParameterKey.SET_APP_ID_PATH))
            {
                return ParseError.SET_APP_ID_PATH_ARGUMENT_MISSING;
            }

            // try to parse the AppID part
            Parameter aParameter = new Parameter(inputParameters[position + 2]);
            if (!aParameter.TryParse(ParameterKey.SET_APP_ID_APPID))
            {
                return ParseError.SET_APP_ID_APPID_ARGUMENT_MISSING;
            }

            // a command given twice is a parse error
            if (IsSet(ParameterKey.SET_APP_ID))
            {
                return ParseError.COMMON_PARSE_ERROR;
            }

            // These are stored under the SET_APP_ID keys, which are separate dictionary entries
            // from the SendMessage and CreateShortcut keys that share the same text.
            parameters.Add(ParameterKey.SET_APP_ID, saParameter);
            parameters.Add(ParameterKey.SET_APP_ID_PATH, pParameter);
            parameters.Add(ParameterKey.SET_APP_ID_APPID, aParameter);

            // move the pointer to the first unparsed input parameter
            position = position + 2 + 1;
            return ParseError.OK;
        }
        #endregion
    }
}
