/*
 * Declares a contract to refresh, report a CSV name and export text.
 */
using UnityEngine;

public interface ICsvDBExport
{
	void Refresh();

	string GetCsvName();

	void Export(string _name, string tex);
}
