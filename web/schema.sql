-- DvNews database: the tables and columns the site reads and writes, as SQLite holds them.
-- Jet's meanings kept here: text compares without regard to case (collate nocase); a yes/no
-- column (bit) holds -1 for any true value written, 0 for false, as Jet stores it (triggers below).
-- The start script makes the database file from this with sqlite3.

create table [article] (
  articleid integer primary key autoincrement,
  title varchar(255) collate nocase not null default '',
  content text collate nocase,
  classid int not null default 0,
  nclassid int not null default 0,
  topicid int not null default 0,
  nkey varchar(50) collate nocase,
  writer varchar(50) collate nocase default '',
  writefrom varchar(50) collate nocase,
  hits int not null default 0,
  dayhits int not null default 0,
  weekhits int not null default 0,
  dateandtime datetime not null default (datetime('now','localtime')),
  isHtml bit default 0,
  headline bit default 0,
  imgNews bit default 0,
  titleImg varchar(255) collate nocase,
  userid int not null default 0,
  memberid int not null default 0,
  checkUserid int not null default 0,
  summary varchar(255) collate nocase,
  highlight bit default 0,
  permitGroups varchar(255) collate nocase,
  remarkNum int not null default 0,
  aUrl varchar(255) collate nocase,
  isshow bit default -1
);
create trigger [article_yesno_insert] after insert on [article] begin update [article] set isHtml=(case when isHtml is null or isHtml=0 or lower(isHtml) in ('false','') then 0 else -1 end), headline=(case when headline is null or headline=0 or lower(headline) in ('false','') then 0 else -1 end), imgNews=(case when imgNews is null or imgNews=0 or lower(imgNews) in ('false','') then 0 else -1 end), highlight=(case when highlight is null or highlight=0 or lower(highlight) in ('false','') then 0 else -1 end), isshow=(case when isshow is null or isshow=0 or lower(isshow) in ('false','') then 0 else -1 end) where rowid=new.rowid; end;
create trigger [article_yesno_update] after update of isHtml, headline, imgNews, highlight, isshow on [article] begin update [article] set isHtml=(case when isHtml is null or isHtml=0 or lower(isHtml) in ('false','') then 0 else -1 end), headline=(case when headline is null or headline=0 or lower(headline) in ('false','') then 0 else -1 end), imgNews=(case when imgNews is null or imgNews=0 or lower(imgNews) in ('false','') then 0 else -1 end), highlight=(case when highlight is null or highlight=0 or lower(highlight) in ('false','') then 0 else -1 end), isshow=(case when isshow is null or isshow=0 or lower(isshow) in ('false','') then 0 else -1 end) where rowid=new.rowid; end;

create table [article_nc] (
  articleid integer primary key autoincrement,
  title varchar(255) collate nocase not null default '',
  content text collate nocase,
  classid int not null default 0,
  nclassid int not null default 0,
  topicid int not null default 0,
  nkey varchar(50) collate nocase,
  writer varchar(50) collate nocase default '',
  writefrom varchar(50) collate nocase,
  dateandtime datetime not null default (datetime('now','localtime')),
  isHtml bit default 0,
  headline bit default 0,
  imgNews bit default 0,
  titleImg varchar(255) collate nocase,
  userid int not null default 0,
  memberid int not null default 0,
  summary varchar(255) collate nocase,
  highlight bit default 0,
  permitGroups varchar(255) collate nocase
);
create trigger [article_nc_yesno_insert] after insert on [article_nc] begin update [article_nc] set isHtml=(case when isHtml is null or isHtml=0 or lower(isHtml) in ('false','') then 0 else -1 end), headline=(case when headline is null or headline=0 or lower(headline) in ('false','') then 0 else -1 end), imgNews=(case when imgNews is null or imgNews=0 or lower(imgNews) in ('false','') then 0 else -1 end), highlight=(case when highlight is null or highlight=0 or lower(highlight) in ('false','') then 0 else -1 end) where rowid=new.rowid; end;
create trigger [article_nc_yesno_update] after update of isHtml, headline, imgNews, highlight on [article_nc] begin update [article_nc] set isHtml=(case when isHtml is null or isHtml=0 or lower(isHtml) in ('false','') then 0 else -1 end), headline=(case when headline is null or headline=0 or lower(headline) in ('false','') then 0 else -1 end), imgNews=(case when imgNews is null or imgNews=0 or lower(imgNews) in ('false','') then 0 else -1 end), highlight=(case when highlight is null or highlight=0 or lower(highlight) in ('false','') then 0 else -1 end) where rowid=new.rowid; end;

create table [Aclass] (
  classid integer primary key autoincrement,
  class varchar(50) collate nocase not null default '',
  orderid int not null default 0,
  articleNum int not null default 0,
  imgNewsNum int not null default 0,
  topicNum int not null default 0,
  listStyle int not null default 0,
  newsAd text collate nocase,
  headAd text collate nocase,
  logo text collate nocase,
  styleid int not null default 0,
  lastupdate datetime not null default (datetime('now','localtime')),
  parentid int not null default 0,
  ppath varchar(255) collate nocase not null default '',
  depth int not null default 0,
  child int not null default 0,
  lastNode bit default 0,
  cUrl varchar(255) collate nocase not null default '',
  canAdd bit default -1,
  cInBar bit default -1,
  cInNav bit default -1,
  cBind bit default -1,
  cBindNum int not null default 10,
  newsTempid int not null default 0,
  cTempid int not null default 0
);
create trigger [Aclass_yesno_insert] after insert on [Aclass] begin update [Aclass] set lastNode=(case when lastNode is null or lastNode=0 or lower(lastNode) in ('false','') then 0 else -1 end), canAdd=(case when canAdd is null or canAdd=0 or lower(canAdd) in ('false','') then 0 else -1 end), cInBar=(case when cInBar is null or cInBar=0 or lower(cInBar) in ('false','') then 0 else -1 end), cInNav=(case when cInNav is null or cInNav=0 or lower(cInNav) in ('false','') then 0 else -1 end), cBind=(case when cBind is null or cBind=0 or lower(cBind) in ('false','') then 0 else -1 end) where rowid=new.rowid; end;
create trigger [Aclass_yesno_update] after update of lastNode, canAdd, cInBar, cInNav, cBind on [Aclass] begin update [Aclass] set lastNode=(case when lastNode is null or lastNode=0 or lower(lastNode) in ('false','') then 0 else -1 end), canAdd=(case when canAdd is null or canAdd=0 or lower(canAdd) in ('false','') then 0 else -1 end), cInBar=(case when cInBar is null or cInBar=0 or lower(cInBar) in ('false','') then 0 else -1 end), cInNav=(case when cInNav is null or cInNav=0 or lower(cInNav) in ('false','') then 0 else -1 end), cBind=(case when cBind is null or cBind=0 or lower(cBind) in ('false','') then 0 else -1 end) where rowid=new.rowid; end;

create table [ANclass] (
  nclassid integer primary key autoincrement,
  nclass varchar(50) collate nocase not null default '',
  classid int not null default 0,
  norderid int not null default 0,
  narticlenum int not null default 0,
  listStyle int not null default 0,
  styleid int not null default 0,
  newsAd text collate nocase,
  headAd text collate nocase,
  logo text collate nocase,
  lastupdate datetime default (datetime('now','localtime'))
);

create table [Atopic] (
  topicid integer primary key autoincrement,
  topic varchar(50) collate nocase not null default '',
  classid int not null default 0,
  newsNum int not null default 0,
  topictime datetime not null default (datetime('now','localtime'))
);

create table [const] (
  articleNum int not null default 0,
  imgNewsNum int not null default 0,
  hiddenNum int not null default 0,
  memberNum int not null default 0,
  ncMemberNum int not null default 0,
  remarkNum int not null default 0,
  hitDay datetime not null default (datetime('now','localtime')),
  hitWeek datetime not null default (datetime('now','localtime'))
);

create table [admin] (
  id integer primary key autoincrement,
  username varchar(100) collate nocase not null,
  password varchar(100) not null,
  flag int not null default 3,
  popedom varchar(255) collate nocase,
  classids varchar(255) collate nocase,
  nclassids varchar(255) collate nocase,
  addnum int not null default 0,
  remarks varchar(100) collate nocase,
  email varchar(100) collate nocase
);

create table [member] (
  id integer primary key autoincrement,
  name varchar(100) collate nocase not null,
  password varchar(100) not null,
  email varchar(100) collate nocase,
  groupid varchar(255) collate nocase,
  remarks varchar(100) collate nocase,
  qq varchar(20) collate nocase,
  icq varchar(20) collate nocase,
  msn varchar(100) collate nocase,
  question varchar(255) collate nocase,
  answer varchar(255),
  male bit default -1,
  birthday datetime,
  realname varchar(100) collate nocase,
  country varchar(100) collate nocase,
  province varchar(100) collate nocase,
  city varchar(100) collate nocase,
  phone varchar(100) collate nocase,
  address varchar(100) collate nocase,
  job varchar(100) collate nocase,
  edu varchar(100) collate nocase,
  school varchar(100) collate nocase,
  postcode varchar(10) collate nocase,
  bloodtype varchar(10) collate nocase,
  addDate datetime not null default (datetime('now','localtime')),
  addnum int not null default 0
);
create trigger [member_yesno_insert] after insert on [member] begin update [member] set male=(case when male is null or male=0 or lower(male) in ('false','') then 0 else -1 end) where rowid=new.rowid; end;
create trigger [member_yesno_update] after update of male on [member] begin update [member] set male=(case when male is null or male=0 or lower(male) in ('false','') then 0 else -1 end) where rowid=new.rowid; end;

create table [member_nc] (
  id integer primary key autoincrement,
  name varchar(100) collate nocase not null,
  password varchar(100) not null,
  email varchar(100) collate nocase,
  groupid varchar(255) collate nocase,
  remarks varchar(100) collate nocase,
  qq varchar(20) collate nocase,
  icq varchar(20) collate nocase,
  msn varchar(100) collate nocase,
  question varchar(255) collate nocase,
  answer varchar(255),
  male bit default -1,
  birthday datetime,
  realname varchar(100) collate nocase,
  country varchar(100) collate nocase,
  province varchar(100) collate nocase,
  city varchar(100) collate nocase,
  phone varchar(100) collate nocase,
  address varchar(100) collate nocase,
  job varchar(100) collate nocase,
  edu varchar(100) collate nocase,
  school varchar(100) collate nocase,
  postcode varchar(10) collate nocase,
  bloodtype varchar(10) collate nocase,
  addDate datetime not null default (datetime('now','localtime')),
  passDate datetime,
  activeCode varchar(10) collate nocase
);
create trigger [member_nc_yesno_insert] after insert on [member_nc] begin update [member_nc] set male=(case when male is null or male=0 or lower(male) in ('false','') then 0 else -1 end) where rowid=new.rowid; end;
create trigger [member_nc_yesno_update] after update of male on [member_nc] begin update [member_nc] set male=(case when male is null or male=0 or lower(male) in ('false','') then 0 else -1 end) where rowid=new.rowid; end;

create table [groups] (
  id integer primary key autoincrement,
  name varchar(100) collate nocase not null,
  memberNum int not null default 0,
  remarks varchar(100) collate nocase
);

create table [remark] (
  remarkid integer primary key autoincrement,
  articleid int not null default 0,
  username varchar(50) collate nocase,
  body varchar(255) collate nocase not null default '',
  face int not null default 0,
  ip varchar(20),
  dateAndTime datetime not null default (datetime('now','localtime'))
);

create table [style] (
  id integer primary key autoincrement,
  name varchar(50) collate nocase not null default '',
  isdefault bit default 0,
  css varchar(255) collate nocase,
  picNew1 varchar(255) collate nocase,
  picNew2 varchar(255) collate nocase,
  picNew3 varchar(255) collate nocase,
  picBullet varchar(255) collate nocase,
  picNavBullet varchar(255) collate nocase,
  picVclassBullet varchar(255) collate nocase,
  picVclassClose varchar(255) collate nocase,
  picVclassOpen varchar(255) collate nocase,
  picLock varchar(255) collate nocase,
  picImg varchar(255) collate nocase,
  picFlash varchar(255) collate nocase,
  picDown varchar(255) collate nocase,
  picHeadline varchar(255) collate nocase,
  picMore varchar(255) collate nocase,
  picNavSeparator varchar(255) collate nocase
);
create trigger [style_yesno_insert] after insert on [style] begin update [style] set isdefault=(case when isdefault is null or isdefault=0 or lower(isdefault) in ('false','') then 0 else -1 end) where rowid=new.rowid; end;
create trigger [style_yesno_update] after update of isdefault on [style] begin update [style] set isdefault=(case when isdefault is null or isdefault=0 or lower(isdefault) in ('false','') then 0 else -1 end) where rowid=new.rowid; end;

create table [aTemplate] (
  templateid integer primary key autoincrement,
  tName varchar(50) collate nocase not null default '',
  tSort varchar(10) collate nocase not null default '',
  tFile varchar(255) collate nocase not null default '',
  tPic varchar(255) collate nocase,
  tDefault bit default 0
);
create trigger [aTemplate_yesno_insert] after insert on [aTemplate] begin update [aTemplate] set tDefault=(case when tDefault is null or tDefault=0 or lower(tDefault) in ('false','') then 0 else -1 end) where rowid=new.rowid; end;
create trigger [aTemplate_yesno_update] after update of tDefault on [aTemplate] begin update [aTemplate] set tDefault=(case when tDefault is null or tDefault=0 or lower(tDefault) in ('false','') then 0 else -1 end) where rowid=new.rowid; end;

create table [upload] (
  id integer primary key autoincrement,
  path varchar(255) collate nocase not null default '',
  articleid int not null default 0,
  articleid_nc int not null default 0
);

-- First rows: the counters, a default style, the default templates, the super administrator
-- (admin / admin; the password is stored as its upper-case MD5), a member group and the first classes.
insert into [const] (articleNum) values (0);
insert into [style] (name, isdefault, css, picNew1, picNew2, picNew3, picBullet, picNavBullet, picVclassBullet, picVclassClose, picVclassOpen, picLock, picImg, picFlash, picDown, picHeadline, picMore, picNavSeparator)
  values ('默认风格', -1, 'style/default.css', 'pic/new1.gif', 'pic/new2.gif', 'pic/new3.gif', 'pic/bullet.gif', 'pic/navbullet.gif', 'pic/vclassbullet.gif', 'pic/folder_close.gif', 'pic/folder_open.gif', 'pic/lock.gif', 'pic/img.gif', 'pic/flash.gif', 'pic/down.gif', 'pic/headline.gif', 'pic/more.gif', 'pic/separator.gif');
insert into [aTemplate] (tName, tSort, tFile, tDefault) values ('默认首页', 'index', 'default.aspx', -1);
insert into [aTemplate] (tName, tSort, tFile, tDefault) values ('默认列表', 'list', 'list.aspx', -1);
insert into [aTemplate] (tName, tSort, tFile, tDefault) values ('默认内容', 'show', 'show.aspx', -1);
insert into [admin] (username, password, flag, popedom, email) values ('admin', '21232F297A57A5A743894A0E4A801FC3', 1, 'addnews,addnchk,chgnews,remarks,chknews', 'admin@localhost');
insert into [groups] (name, remarks) values ('普通会员', '注册会员');
insert into [Aclass] (class, orderid, parentid, ppath, depth, child, lastNode) values ('国内新闻', 0, 0, '', 0, 0, 0);
insert into [Aclass] (class, orderid, parentid, ppath, depth, child, lastNode) values ('国际新闻', 1, 0, '', 0, 0, -1);
