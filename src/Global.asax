<%@ Application Codebehind="ASPWork/eAIWeb/Global.asax.cs" Inherits="eAIWeb.Sys.Global" Language="C#" %>
