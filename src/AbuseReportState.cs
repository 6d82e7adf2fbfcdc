/*
 * Lists three abuse-report states, with NotReporting as the zero default.
 */
using UnityEngine;

public enum AbuseReportState
{
    NotReporting,
    AreYouSure,
    Confirmed
}
