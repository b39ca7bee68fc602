/*
 * Six property-list value types, numbered 0 to 5 from String to Dictionary.
 */
using System;

public enum ISD_PlistValueTypes
{
	String, Integer, Float, Boolean, Array, Dictionary
}
