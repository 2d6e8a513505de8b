/*
 * Objects that configure themselves from a parameter dictionary.
 */
using System.Collections;

public interface IParam
{
    void ApplyData(IDictionary parameters);
}
