<%@ Control Language="C#" AutoEventWireup="false" Inherits="ZalneLix.MPUS.X.UI.Management" %>
<%@ Register TagPrefix="mpus" TagName="Home" Src="Home.ascx" %>
<%@ Register TagPrefix="mpus" TagName="Globals" Src="Globals.ascx" %>
<%@ Register TagPrefix="mpus" TagName="SharedAreas" Src="SharedAreas.ascx" %>
<%@ Register TagPrefix="mpus" TagName="PortalSharing" Src="PortalSharing.ascx" %>
<%@ Register TagPrefix="mpus" TagName="SAPortalAlias" Src="SAPortalAlias.ascx" %>
<p>
    <a href="#" onclick="return mpusTab(0)">Home</a> | <a href="#" onclick="return mpusTab(1)">Globals</a> |
    <a href="#" onclick="return mpusTab(2)">Shared Areas</a> | <a href="#" onclick="return mpusTab(3)">Portal Sharing</a> |
    <a href="#" onclick="return mpusTab(4)">SA Portal Alias</a>
</p>
<div class="mpusTab"><mpus:Home ID="_ctlHome" runat="server" /></div>
<div class="mpusTab"><mpus:Globals ID="_ctlGlobals" runat="server" /></div>
<div class="mpusTab"><mpus:SharedAreas ID="_ctlSharedAreas" runat="server" /></div>
<div class="mpusTab"><mpus:PortalSharing ID="_ctlPortalSharing" runat="server" /></div>
<div class="mpusTab"><mpus:SAPortalAlias ID="_ctlSAPortalAlias" runat="server" /></div>
<script type="text/javascript">
    // Shows one tab; the choice outlives the postbacks of this browser tab.
    function mpusTab(i) {
        var tabs = document.getElementsByClassName('mpusTab');
        for (var j = 0; j < tabs.length; j++) tabs[j].style.display = j == i ? '' : 'none';
        sessionStorage.mpusTab = i;
        return false;
    }
    mpusTab(sessionStorage.mpusTab || 0);
</script>
