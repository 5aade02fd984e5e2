/*
 * A dictionary from string keys to int values, as ClientUtil.StringToIntDictionary builds it.
 */
using System.Collections.Generic;

public class StringIntDictionary : Dictionary<string, int>
{
}
