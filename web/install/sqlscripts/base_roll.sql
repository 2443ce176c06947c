if exists (select * from sysobjects where id = object_id(N'[{prefix}collects]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}collects]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}messages]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}messages]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}links]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}links]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}ads]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}ads]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}answer]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}answer]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}vote]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}vote]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}ask]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}ask]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}classified]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}classified]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}product]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}product]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}picture]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}picture]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}article]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}article]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}AppSoft]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}AppSoft]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}UserCapital]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}UserCapital]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}passwordverify]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}passwordverify]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}permissions]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}permissions]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}usersinroles]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}usersinroles]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}roles]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}roles]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}users]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}users]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}Extenddata]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}Extenddata]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}ExtendField]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}ExtendField]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}EnumItem]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}EnumItem]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}EnumType]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}EnumType]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}VouchCode]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}VouchCode]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}PayLog]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}PayLog]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}Emsg]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}Emsg]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}AppflowInstance]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}AppflowInstance]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}AppflowData]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}AppflowData]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}Appflow]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}Appflow]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}scorerecord]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}scorerecord]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}userscore]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}userscore]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}RolesInUserGroup]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}RolesInUserGroup]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}usergroup]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}usergroup]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}Statistics]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}Statistics]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}notice]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}notice]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}ContentVisit]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}ContentVisit]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}contentstate]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}contentstate]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}ContentTag]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}ContentTag]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}searchIgnoreWords]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}searchIgnoreWords]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}searchindexs]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}searchindexs]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}ShortcutMenu]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}ShortcutMenu]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}template]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}template]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}sidepages]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}sidepages]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}Relate]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}Relate]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}specialIndexs]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}specialIndexs]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}specials]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}specials]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}comments]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}comments]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}attachments]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}attachments]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}childcontent]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}childcontent]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}channelParams]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}channelParams]
GO

if exists (select * from sysobjects where id = object_id(N'[{prefix}channels]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [{prefix}channels]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_Channels]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_Channels]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_ChannelParams]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_ChannelParams]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_Specials]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_Specials]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_Sidepages]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_Sidepages]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_Template]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_Template]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_ShortcutMenu]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_ShortcutMenu]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_comments]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_comments]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_records]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_records]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_fields]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_fields]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_enumerations]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_enumerations]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_enumtypes]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_enumtypes]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_Smilies]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_Smilies]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_userscore]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_userscore]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_scorerecord]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_scorerecord]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_messages]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_messages]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_favorites]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_favorites]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_friends]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_friends]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_searchindexs]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_searchindexs]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_SearchIgnoreWords]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_SearchIgnoreWords]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_Statistics]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_Statistics]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_attributes]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_attributes]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_users]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_users]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_profile]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_profile]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_groups]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_groups]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_RolesInUserGroup]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_RolesInUserGroup]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_PasswordVerify]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_PasswordVerify]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_votes]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_votes]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_hotlinks]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_hotlinks]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_notices]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_notices]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_adverts]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_adverts]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_guestbook]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_guestbook]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_brands]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_brands]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_orders]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_orders]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_Consignee]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_Consignee]
GO

if exists (select * from sysobjects where id = object_id(N'[cms_ScoreCache]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
drop table [cms_ScoreCache]
GO
