// Stand-in for AjaxControlToolkit's CalendarExtender: a small working replacement written from this project's callers.
// A plain control that renders a little script: focusing the target text box pops up a month calendar,
// and a click on a day writes that date into the box in Format.
using System.Globalization;
using System.Web;
using System.Web.UI;

namespace AjaxControlToolkit
{
    /// <summary>
    /// Carries only TargetControlID and Format, while the AjaxControlToolkit extender also has
    /// members such as PopupButtonID and SelectedDate, which this stub lacks.
    /// </summary>
    public class CalendarExtender : Control
    {
        private const string Script = @"<script>window.cxCalendar=window.cxCalendar||function(id,fmt){
var t=document.getElementById(id);if(!t)return;
var N=['Jan','Feb','Mar','Apr','May','Jun','Jul','Aug','Sep','Oct','Nov','Dec'],T=/yyyy|yy|MMM|MM|M|dd|d/g,v;
function p(n){return(n<10?'0':'')+n}
function fm(d){var y=d.getFullYear(),m=d.getMonth(),x=d.getDate();return fmt.replace(T,function(k){return{yyyy:y,yy:p(y%100),MMM:N[m],MM:p(m+1),M:m+1,dd:p(x),d:x}[k]})}
function ps(s){var k=[],m=new RegExp('^'+fmt.replace(/[.*+?^${}()|[\]\\\/]/g,'\\$&').replace(T,function(a){k.push(a);return a=='MMM'?'([A-Za-z]{3})':'(\\d{1,4})'})+'$').exec(s),y,mo,d;
 if(!m)return null;for(var i=0;i<k.length;i++){var g=m[i+1];if(k[i]=='MMM')mo=N.indexOf(g.charAt(0).toUpperCase()+g.substr(1).toLowerCase());else if(k[i].charAt(0)=='M')mo=g-1;else if(k[i].charAt(0)=='d')d=+g;else y=k[i]=='yy'?2000+ +g:+g}
 return y&&mo>=0&&d?new Date(y,mo,d):null}
var c=document.createElement('div');c.style.cssText='position:absolute;z-index:10000;display:none;background:#fff;border:1px solid #888;padding:3px;font:12px sans-serif';document.body.appendChild(c);
function draw(){var y=v.getFullYear(),m=v.getMonth(),f=new Date(y,m,1).getDay(),n=new Date(y,m+1,0).getDate(),
 h='<table style=""border-collapse:collapse;text-align:center""><tr><td><a href=""#"" data-s=""-1"">&lt;</a></td><td colspan=""5""><b>'+N[m]+' '+y+'</b></td><td><a href=""#"" data-s=""1"">&gt;</a></td></tr><tr><th>Su</th><th>Mo</th><th>Tu</th><th>We</th><th>Th</th><th>Fr</th><th>Sa</th></tr><tr>';
 for(var i=0;i<f;i++)h+='<td></td>';
 for(var d=1;d<=n;d++){h+='<td style=""padding:1px 3px""><a href=""#"" data-d=""'+d+'"">'+d+'</a></td>';if((f+d)%7==0&&d<n)h+='</tr><tr>'}
 c.innerHTML=h+'</tr></table>'}
c.onmousedown=function(e){e.preventDefault();var s=e.target.getAttribute('data-s'),d=e.target.getAttribute('data-d');
 if(s){v=new Date(v.getFullYear(),v.getMonth()+ +s,1);draw()}
 else if(d){t.value=fm(new Date(v.getFullYear(),v.getMonth(),+d));c.style.display='none';t.dispatchEvent(new Event('change',{bubbles:true}))}};
c.onclick=function(e){e.preventDefault()};
function show(){v=ps(t.value)||new Date();v=new Date(v.getFullYear(),v.getMonth(),1);draw();
 var r=t.getBoundingClientRect();c.style.left=(r.left+window.pageXOffset)+'px';c.style.top=(r.bottom+window.pageYOffset)+'px';c.style.display='block'}
t.addEventListener('focus',show);t.addEventListener('click',show);
t.addEventListener('blur',function(){c.style.display='none'})};</script>";

        public string TargetControlID { get; set; }

        private string format = "d";
        public string Format { get { return format; } set { format = value; } }

        /// <summary>
        /// Writes its script inline and needs no ScriptManager, whereas the AjaxControlToolkit
        /// extender requires a ScriptManager on the page; Page.Items makes the shared script go out
        /// once per page.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            Control target = NamingContainer.FindControl(TargetControlID);
            if (target == null)
                throw new HttpException("The TargetControlID of '" + ID + "' is not valid. A control with ID '" + TargetControlID + "' could not be found.");
            if (!target.Visible) return;
            if (Page == null || !Page.Items.Contains(typeof(CalendarExtender)))
            {
                writer.Write(Script);
                if (Page != null) Page.Items[typeof(CalendarExtender)] = true;
            }
            string fmt = Format.Length == 1 ? CultureInfo.CurrentCulture.DateTimeFormat.GetAllDateTimePatterns(Format[0])[0] : Format;
            writer.Write("<script>(function f(){if(!document.body||!document.getElementById('" + HttpUtility.JavaScriptStringEncode(target.ClientID)
                + "'))return document.addEventListener('DOMContentLoaded',f);cxCalendar('" + HttpUtility.JavaScriptStringEncode(target.ClientID)
                + "','" + HttpUtility.JavaScriptStringEncode(fmt) + "')})()</script>");
        }
    }
}
