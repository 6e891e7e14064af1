-- PostgreSQL 15 schema of the central services library: tables, overflow tables, DUAL and the counter routine (re-runnable).
drop schema if exists ufweb_utils_package cascade;
drop view if exists DUAL;
drop table if exists CNCODELIST, CNCODELSNM, CNCODE, CNCODEPARA, OCNCODEPARA, CNCOUNTER, CNDOCTMPL, OCNDOCTMPL,
	CNNOTEBOOK, OCNNOTEBOOK, CNIVALTAB, CNIVALKEY, CNNAMECASE, CNNWDATE, CNOFFICER, CNTEAMOFFR, CNWARD, CNPARISH,
	CNCORRES, CNDIARYREC, CNAPPLLOG, CNAPPLPROP, CNAUDIT, CNEVENTLOG, CNUDSCREEN, CNUDFIELD, CNUDVALUE,
	SCCNTRNAME, SCSITEINFO, SCSITEPREF, SCMODULE, SCMODFLAG, SCMLICENCE, SCUSER, SCUSERROLE, SCLOGIN, SCLOGINLOG cascade;

create table CNCODELIST (LISTNAME varchar(30) primary key, LISTTEXT varchar(100), CATEGORYFIELD varchar(30));
create table CNCODELSNM (FIELDNAME varchar(30) primary key, LISTNAME varchar(30) not null, FIELDDESC varchar(100));
create table CNCODE (KEYVAL varchar(13) primary key, LISTNAME varchar(30) not null, CODEVALUE varchar(20) not null,
	CODETEXT varchar(255), HISTORIC varchar(1), SORTSEQ numeric, CODECAT varchar(20), EXTRATEXT varchar(255),
	CODEMAPKEY varchar(30), USEWORDPROCESSOR varchar(1), UPDATEDATE timestamp, CREATEDATE timestamp, INSERTS numeric);
create table CNCODEPARA (KEYVAL varchar(13) primary key, LISTNAME varchar(30) not null, CODEVALUE varchar(20) not null,
	CODETEXT varchar(255), HISTORIC varchar(1), EXTRATEXT varchar(255), USEWORDPROCESSOR varchar(1),
	CREATEDATE timestamp, UPDATEDATE timestamp, INSERTS numeric, PARA varchar(4000));
create table OCNCODEPARA (KEYVAL varchar(13), DATA varchar(4000), SEGM numeric, primary key (KEYVAL, SEGM));
create table CNCOUNTER (CNTRNAME varchar(16) primary key, CNTRVALUE numeric(10), CNTRLIMIT numeric(10));
create table CNDOCTMPL (KEYVAL varchar(13) primary key, SUBSYS varchar(3) not null, DOCID varchar(30) not null,
	PURPOSE varchar(100), EXPLAIN varchar(255), CREATEDATE timestamp, UPDATEDATE timestamp, SOURCE bytea);
create table OCNDOCTMPL (KEYVAL varchar(13), DATA bytea, SEGM numeric, primary key (KEYVAL, SEGM));
create table CNNOTEBOOK (SUBSYS varchar(3), MDKEYVAL varchar(13), USEWORDPROCESSOR varchar(1), NOTEBOOK varchar(4000),
	primary key (SUBSYS, MDKEYVAL));
create table OCNNOTEBOOK (SUBSYS varchar(3), MDKEYVAL varchar(13), DATA varchar(4000), SEGM numeric,
	primary key (SUBSYS, MDKEYVAL, SEGM));
create table CNIVALTAB (SETNAME varchar(30) primary key, KEYNAME varchar(30), KEYTYPE varchar(10), NOVALUE numeric,
	VALUELIST varchar(4000), SUBSYS varchar(3), DESCRIPTION varchar(100), REPEAT varchar(1));
create table CNIVALKEY (SETNAME varchar(30), VALUE varchar(60), VALUELIST varchar(4000), primary key (SETNAME, VALUE));
create table CNNAMECASE (KEYVAL varchar(13) primary key, UPPERCASEWORD varchar(60), ACTUALWORD varchar(60));
create table CNNWDATE (NWDATE timestamp primary key, NWDAY varchar(1), DIESNON varchar(1));
create table CNOFFICER (OFFCODE varchar(20) primary key, TITLE varchar(20), FIRSTNAME varchar(30), SURNAME varchar(30),
	PHONE varchar(30), JOBTITLE varchar(60), EMAIL varchar(100), OFFICERUNIT varchar(20), HISTORIC varchar(1),
	HOURLYRATE numeric, HOURLYCHARGE numeric, CARALLOWANCE numeric, MILAGERATE numeric, ONCOSTPERCENTAGE numeric);
create table CNTEAMOFFR (TEAMCODE varchar(20), OFFCODE varchar(20), primary key (TEAMCODE, OFFCODE));
create table CNWARD (WARDCODE varchar(20) primary key, WARDNAME varchar(100), HISTORIC varchar(1));
create table CNPARISH (PARISHCODE varchar(20) primary key, PARISHNAME varchar(100), CLERKNAME varchar(100),
	CLERKTITLE varchar(20), CLERKFORENAME varchar(60), CLERKSURNAME varchar(60), CLERKADDRESS varchar(255),
	CLERKPHONE varchar(30), HISTORIC varchar(1));
create table CNCORRES (KEYVAL varchar(13) primary key, SUBSYS varchar(2) not null, MDKEYVAL varchar(13) not null,
	SUBJECT varchar(255), DOCUMENTFILE varchar(255), FILESIZE numeric, LETTERREF varchar(30), OFFICER varchar(20),
	DATERECEIVED timestamp);
create table CNDIARYREC (KEYVAL varchar(13) primary key, MDKEYVAL varchar(20), MDKEYVAL2 varchar(20), OCCUPIER varchar(100),
	ADDRESS varchar(255), ADDRESS_WITHOUT_BREAKS varchar(255), COMMENTS varchar(2000), SUBSYS varchar(3),
	MODULENAME varchar(60), DIOFFICER varchar(20), OFFICERNAME varchar(60), TEAM varchar(20), CREATEDBY varchar(30),
	DICATCODE varchar(20), DICATTEXT varchar(100), OUTSTANDING varchar(1), DIDATE timestamp, DITIME varchar(8),
	CREATEDATE timestamp, UPDATEDATE timestamp);
create table CNAPPLLOG (KEYVAL varchar(13), SUBSYS varchar(3), REFVAL varchar(20), SYSID varchar(20), STATUS varchar(20),
	DESCR varchar(255), DETAILS varchar(2000), RECTYPE varchar(20), DBREC varchar(20), OUTCOME varchar(20),
	OPENDD timestamp, CLOSEDD timestamp, primary key (KEYVAL, SUBSYS));
create table CNAPPLPROP (KEYVAL varchar(13), SUBSYS varchar(3), PRKEYVAL varchar(13), SYSID varchar(20), HISTORIC varchar(1),
	primary key (KEYVAL, PRKEYVAL));
create table CNAUDIT (USERNAME varchar(30), KEYVAL varchar(13), CHANGEDATE timestamp, REFVAL varchar(20),
	FORMNAME varchar(30), ENTITYNAME varchar(30), ACTION varchar(1));
create table CNEVENTLOG (KEYVAL varchar(13) primary key, SUBSYS varchar(3), REFVAL varchar(20), EVENTDATE timestamp,
	EVENTTIME varchar(8), EVENTDESCN varchar(255), CREATEDATE timestamp, UPDATEDATE timestamp, CREATEDBY varchar(30),
	PKEYVAL varchar(13), NEWSTATUS varchar(10), OLDSTATUS varchar(10), NEWSTATUSDESCN varchar(100),
	OLDSTATUSDESCN varchar(100), TERRY varchar(10));
create table CNUDSCREEN (SCREENNAME varchar(12) primary key, SUBSYS varchar(3), SCREENTITLE varchar(100));
create table CNUDFIELD (KEYVAL varchar(13) primary key, SCREENNAME varchar(12) not null, SEQNO numeric,
	CAPTION1 varchar(60), CAPTION2 varchar(60), FIELDNAME1 varchar(30), FIELDNAME2 varchar(30), TABLENAME varchar(30),
	DATATYPE1 varchar(20), DATATYPE2 varchar(20), CONSTRAINT1 varchar(255), CONSTRAINT2 varchar(255),
	LINKSCREEN varchar(12), REPEATS varchar(1), EDITRULES1 varchar(20), EDITRULES2 varchar(20), LINKSEQNO numeric,
	LINKTYPE varchar(20));
create table CNUDVALUE (KEYVAL varchar(13) primary key, PKEYVAL varchar(13) not null, MDKEYVAL varchar(13) not null,
	VALUE1 varchar(255), VALUE2 varchar(255));
create table SCCNTRNAME (KEYVAL varchar(13) primary key, SUBSYS varchar(3), RECCLASS varchar(10), CNTRNAME varchar(16),
	REFVALSYNTAX varchar(40));
create table SCSITEINFO (SITEID varchar(2) primary key, SITENAME varchar(100), LICENCESTRING varchar(100),
	CHECKSTRING varchar(100), EXPIRYDATE timestamp, NUMBEROFUSERS numeric);
create table SCSITEPREF (SITEID varchar(2) primary key, AUDITFLAG varchar(1), SECURITYFLAG varchar(1),
	SECURITYVARIATION varchar(10), VATBANDS varchar(20));
create table SCMODULE (SUBSYS varchar(3) primary key, MODULENAME varchar(60));
create table SCMODFLAG (SUBSYS varchar(3), MODFLAGID varchar(10), FLAGOPTIONVALUE varchar(1), FLAGTYPE varchar(10),
	FLAGVALUE varchar(60), DESCRIPTION varchar(100), primary key (SUBSYS, MODFLAGID));
create table SCMLICENCE (SUBSYS varchar(3) primary key, LICENCESTRING varchar(100), EXPIRYDATE timestamp,
	NUMBEROFUSERS numeric, MODULELEVEL varchar(10));
create table SCUSER (USERNAME varchar(30) primary key, USERNUM numeric not null unique, PASSWORD varchar(64),
	HOMEMODULE varchar(3), OFFCODE varchar(20), SPATIAL varchar(1));
create table SCUSERROLE (USERNAME varchar(30), ROLENAME varchar(30), primary key (USERNAME, ROLENAME));
create table SCLOGIN (USERNAME varchar(30) primary key, LOGONDATETIME timestamp, SPATIAL varchar(1), HOMEMODULE varchar(3));
create table SCLOGINLOG (KEYVAL varchar(13) primary key, USERNAME varchar(30), FLAGS varchar(10), LOGONDATETIME timestamp,
	CREATEDATE timestamp, LOGTYPE varchar(1));

create view DUAL as select 'X'::varchar(1) as DUMMY;

create schema ufweb_utils_package;
create function ufweb_utils_package.getcncounterval(p_cntrname varchar)
	returns table (CNTRNAME varchar, CNTRVALUE numeric) language sql as $$
	insert into CNCOUNTER as C (CNTRNAME, CNTRVALUE) values (p_cntrname, 1)
	on conflict (CNTRNAME) do update set CNTRVALUE = coalesce(C.CNTRVALUE, 0) + 1
	returning C.CNTRNAME, C.CNTRVALUE
$$;
