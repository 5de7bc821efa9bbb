@echo off
ipconfig /all
