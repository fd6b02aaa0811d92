/*
 * Extends the search state with an error code, detail text and a list of member DNs.
 */
using System;
using System.Collections.Generic;

namespace TaldaNo.Connector.Core.Interfaces
{
    [Serializable()]
    public class PagedADGroupMemberSearchResult: PagedADGroupMemberSearch
    {
        public PagedADGroupMemberSearchErrorCode ErrorCode;
        public string ErrorDetails;
        public List<string> MemberDns;
    }
}
