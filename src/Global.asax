<%@ Application Codebehind="Global.asax.cs" Inherits="eAIWeb.Sys.Global" Language="C#" %>
